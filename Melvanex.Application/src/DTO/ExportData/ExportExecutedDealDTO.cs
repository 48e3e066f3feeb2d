/*
 * Flattens one executed deal into an export row. It matches the active-deal row, except that
 * DateExecuted takes the place of the tenant address and the lease end.
 */
using System;

namespace Melvanex.Application.DTO.ExportData
{
    public class ExportExecutedDealDTO
    {
        public string RentableArea { get; set; }
        public string RentableTypes { get; set; }
        public string TenantName { get; set; }
        public string Stage { get; set; }
        public string Type { get; set; }
        public string Industry { get; set; }
        public DateTime? StartDate { get; set; }
        public DateTime? DateExecuted { get; set; }
        public string Markets { get; set; }
        public string Representatives { get; set; }
        public string Website { get; set; }
        public string Notes { get; set; }
    }
}
