/*
 * Holds one export row per available unit, with location, area and asking price as text plus
 * nullable integer counts of days vacant and viewings.
 */
using System;

namespace Melvanex.Application.DTO.ExportData
{
    public class ExportAvailabilitiesDTO
    {
        public string Tower { get; set; }
        public string Floor { get; set; }
        public string Unit { get; set; }
        public string RentableArea { get; set; }
        public string Type { get; set; }
        public string Availability { get; set; }
        public string AskingPrice { get; set; }
        public int? DaysVacant { get; set; }
        public int? Viewings { get; set; }
    }
}
