/*
 * Availability filter for space searches, where All is 1 and there is no zero member.
 */
namespace Melvanex.Application.DTO.SpaceAgg
{
    public enum SpaceSearchAvailabilities
    {
        All = 1,
        NotAvailable = 2,
        Available = 3,
    }
}
