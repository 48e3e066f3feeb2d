using System.Collections.Generic;

namespace Melvanex.Domain.Aggregates.IndustryStatsAgg
{
    /// <summary>
    /// Leased area and rent of one industry, with its tenants.
    /// </summary>
    public class IndustryStats
    {
        public int? IndustryId { get; set; }

        public string IndustryType { get; set; }

        public decimal RentableArea { get; set; }

        public decimal RentableCost { get; set; }

        public IEnumerable<IndustryStatsTenant> Tenants { get; set; }
    }
}
