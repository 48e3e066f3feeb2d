/*
 * Summarises a tenant for the marketplace: full and short names, industry, number of deals,
 * nullable total area and last update, and a location.
 */
using System;
using Melvanex.Application.DTO.DealAgg;
using Melvanex.Application.DTO.LocationAgg;

namespace Melvanex.Application.DTO.MarketplaceAgg
{
    public class MarketplaceClientDTO
    {
        public int Id { get; set; }
        public string TenantName { get; set; }
        public string TenantShortName { get; set; }
        public string IndustryName { get; set; }

        public int DealsNumber { get; set; }
        public decimal? TotalArea { get; set; }
        public DateTime? LastUpdated { get; set; }

        public LocationDTO Location { get; set; }
    }
}
