using System;

namespace Melvanex.Domain.Aggregates.DealAgg
{
    /// <summary>
    /// A building viewed within a deal, with the tenant and the area asked for.
    /// </summary>
    public class DealsViewingStatsAssetObjectItem
    {
        public int DealId { get; set; }

        public DateTime TimeStamp { get; set; }

        public string TenantName { get; set; }

        public string TenantShortName { get; set; }

        public string AssetName { get; set; }

        public string AssetObjectName { get; set; }

        public decimal? RentableAreaMin { get; set; }

        public decimal? RentableAreaMax { get; set; }

        public decimal? RentableAreaDiscrete { get; set; }
    }
}
