namespace Melvanex.Domain.Aggregates.UserAgg
{
    /// <summary>
    /// Where a user stands; the values match UserStateDTO.
    /// </summary>
    public enum UserState
    {
        Unknown = 0,
        Invited = 1,
        Active = 2,
        Archived = 3
    }
}
