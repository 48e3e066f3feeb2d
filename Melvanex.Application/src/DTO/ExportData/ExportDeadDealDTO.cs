/*
 * Flattens one dead deal into an export row. It adds the date the deal went dead, the outcome, the
 * reason and the dead-stage notes to the usual deal columns.
 */
using System;

namespace Melvanex.Application.DTO.ExportData
{
    public class ExportDeadDealDTO
    {
        public string RentableArea { get; set; }
        public string RentableTypes { get; set; }
        public string TenantName { get; set; }
        public string Type { get; set; }
        public string Industry { get; set; }
        public DateTime? DateDead { get; set; }
        public string Markets { get; set; }
        public string Representatives { get; set; }
        public string Website { get; set; }
        public string Outcome { get; set; }
        public string Reason { get; set; }
        public string DeadNotes { get; set; }
    }
}
