/*
 * Uses the same columns as the other contract exports, here for in-place contracts, with nullable
 * dates and area and rent as text.
 */
using System;

namespace Melvanex.Application.DTO.ExportData
{
    public class ExportInPlaceContractsDTO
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
