/*
 * Rollover report: a labelled group with total area, item count and the list of units expiring,
 * each with tenant, tower, floor, unit, area, expiration date and asset.
 */
using System;
using System.Collections.Generic;

namespace Melvanex.Application.DTO.RolloverAgg
{
    public class RolloverDTO
    {
        public string Label { get; set; }
        public decimal TotalArea { get; set; }
        public int TotalItemsCount { get; set; }
        public IEnumerable<RolloverItemDTO> Items { get; set; }
    }
    public class RolloverItemDTO
    {
        public string TenantName { get; set; }
        public string TowerName { get; set; }
        public string FloorNumber { get; set; }
        public string UnitNumber { get; set; }
        public decimal RentableArea { get; set; }
        public DateTime ExpirationDate { get; set; }
        public string AssetName { get; set; }
    }
}
