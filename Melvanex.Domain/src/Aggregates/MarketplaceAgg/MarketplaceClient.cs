using System;
using Melvanex.Domain.Aggregates.LocationAgg;

namespace Melvanex.Domain.Aggregates.MarketplaceAgg
{
    /// <summary>
    /// A client seen on the marketplace: its deals and the area they ask for.
    /// </summary>
    public class MarketplaceClient
    {
        public int Id { get; set; }

        public string TenantName { get; set; }

        public string TenantShortName { get; set; }

        public string IndustryName { get; set; }

        public int DealsNumber { get; set; }

        public decimal? TotalArea { get; set; }

        public DateTime? LastUpdated { get; set; }

        public Location Location { get; set; }
    }
}
