namespace Melvanex.Domain.Aggregates.ClientAgg
{
    /// <summary>
    /// State of a client; the values match ClientStateDTO.
    /// </summary>
    public enum ClientState
    {
        Active = 1,
        Archived = 2
    }
}
