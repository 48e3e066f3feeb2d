/*
 * Holds one export row per archived contract: tenant, assets and units, nullable start and end
 * dates, and area and rent values already formatted as strings.
 */
using System;

namespace Melvanex.Application.DTO.ExportData
{
    public class ExportArchivedContractsDTO
    {
        public string Tenant { get; set; }
        public string Assets { get; set; }
        public string Units { get; set; }
        public DateTime? ContractStartDate { get; set; }
        public DateTime? ContractEndDate { get; set; }
        public string RentableArea { get; set; }
        public string Rent { get; set; }
        public string TotalRent { get; set; }
    }
}
