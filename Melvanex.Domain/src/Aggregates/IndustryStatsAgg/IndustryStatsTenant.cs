namespace Melvanex.Domain.Aggregates.IndustryStatsAgg
{
    /// <summary>
    /// A tenant's leased area and rent within the industry statistics.
    /// </summary>
    public class IndustryStatsTenant
    {
        public int? IndustryId { get; set; }

        public string TenantName { get; set; }

        public string TenantShortName { get; set; }

        public decimal RentableArea { get; set; }

        public decimal RentableCost { get; set; }
    }
}
