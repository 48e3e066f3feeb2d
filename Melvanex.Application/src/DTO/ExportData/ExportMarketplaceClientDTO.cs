/*
 * Holds the export row for a marketplace client: names, deal count, total area as text and a
 * nullable last-update date.
 */
using System;

namespace Melvanex.Application.DTO.ExportData
{
    public class ExportMarketplaceClientDTO 
    {
        public string TenantName { get; set; }
        public string IndustryName { get; set; }

        public int DealsNumber { get; set; }
        public string TotalArea { get; set; }
        public DateTime? LastUpdated { get; set; }
    }
}
