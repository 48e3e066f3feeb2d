namespace Melvanex.Domain.Aggregates.GlobalStatsAgg
{
    /// <summary>
    /// Area leased under master contracts in place now and under those starting later.
    /// </summary>
    public class TenantsGlobalStats
    {
        public decimal TotalInplaceArea { get; set; }

        public decimal TotalIncomingArea { get; set; }
    }
}
