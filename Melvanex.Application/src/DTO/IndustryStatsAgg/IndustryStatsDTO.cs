/*
 * Rentable cost and area grouped by industry, each group listing its tenants with their own cost
 * and area. IndustryId is nullable on both levels, so an item or tenant may carry no industry
 * alongside its text label.
 */
using System.Collections.Generic;

namespace Melvanex.Application.DTO.IndustryStatsAgg
{
    public class IndustryStatsDTO
    {
        public IEnumerable<IndustryStatsItemDTO> Items { get; set; }
    }

    public class IndustryStatsItemDTO
    {
        public decimal RentableCost { get; set; }
        public decimal RentableArea { get; set; }
        public int? IndustryId { get; set; }
        public string IndustryType { get; set; }

        public IEnumerable<IndustryStatsTenantDTO> Tenants { get; set; }
    }

    public class IndustryStatsTenantDTO
    {
        public decimal RentableCost { get; set; }
        public decimal RentableArea { get; set; }
        public string TenantName { get; set; }
        public string TenantShortName { get; set; }
        public int? IndustryId { get; set; }
    }
}
