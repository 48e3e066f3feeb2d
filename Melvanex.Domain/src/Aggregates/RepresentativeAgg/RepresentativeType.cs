namespace Melvanex.Domain.Aggregates.RepresentativeAgg
{
    /// <summary>
    /// Whom a representative speaks for; a deal holds at most one representative of each type.
    /// </summary>
    public enum RepresentativeType
    {
        Tenant = 1,
        Broker = 2
    }
}
