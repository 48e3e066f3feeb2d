namespace Melvanex.Domain.Aggregates.BrokerAgg
{
    /// <summary>
    /// Billing state of a broker; the values match BrokerStateDTO.
    /// </summary>
    public enum BrokerState
    {
        Unknown = 0,
        Active = 1,
        Archived = 2
    }
}
