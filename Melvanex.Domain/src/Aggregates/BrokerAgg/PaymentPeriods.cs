namespace Melvanex.Domain.Aggregates.BrokerAgg
{
    /// <summary>
    /// The period a broker quotes rents for.
    /// </summary>
    public enum PaymentPeriods
    {
        Monthly = 1,
        Yearly = 2
    }
}
