/*
 * Flattens one active deal into an export row. Area, space types, markets and representatives are
 * preformatted strings, while the start and lease-end dates stay nullable DateTime values.
 */
using System;

namespace Melvanex.Application.DTO.ExportData
{
    public class ExportActiveDealDTO
    {
        public string RentableArea { get; set; }
        public string RentableTypes { get; set; }
        public string TenantName { get; set; }
        public string TenantAddress { get; set; }
        public string Stage { get; set; }
        public string Type { get; set; }
        public string Industry { get; set; }
        public DateTime? StartDate { get; set; }
        public DateTime? ContractLeaseEnd { get; set; }
        public string Markets { get; set; }
        public string Representatives { get; set; }
        public string Website { get; set; }
        public string Notes { get; set; }
    }
}
