/*
 * Shapes deal viewing statistics as a list of time-stamped buckets. Each bucket holds a deal count
 * and the asset object entries behind it. Each entry names the deal, tenant, asset and asset
 * object, and gives the requested area as a range or a single figure.
 */
using System;
using System.Collections.Generic;

namespace Melvanex.Application.DTO.DealAgg
{
    public class DealsViewingStatsAssetObjectItemDTO
    {
        public DateTime TimeStamp { get; set; }
        public int DealId { get; set; }
        public string TenantName { get; set; }
        public string TenantShortName { get; set; }
        public string AssetName { get; set; }
        public string AssetObjectName { get; set; }
        public decimal? RentableAreaMin { get; set; }
        public decimal? RentableAreaMax { get; set; }
        public decimal? RentableAreaDiscrete { get; set; }
    }

    public class DealsViewingStatsDTO
    {
        public IEnumerable<DealsViewingStatsItemDTO> Items { get; set; }
    }

    public class DealsViewingStatsItemDTO
    {
        public DateTime TimeStamp { get; set; }
        /// <summary>
        /// Set on its own and not computed from AssetObjects, so the two can be filled
        /// independently.
        /// </summary>
        public int DealCount { get; set; }

        public IEnumerable<DealsViewingStatsAssetObjectItemDTO>
            AssetObjects { get; set; }
    }
}
