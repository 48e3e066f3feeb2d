/*
 * User states for transfer, with Unknown as the zero default and Invited before Active.
 */
namespace Melvanex.Application.DTO.UserAgg
{
    public enum UserStateDTO
    {
        Unknown = 0,
        Invited = 1,
        Active = 2,
        Archived = 3,
    }
}
