/*
 * Holds one export row per unit, with strings for display values and a nullable expiry date.
 * Availability is typed object, so it can hold a value of any type.
 */
using System;

namespace Melvanex.Application.DTO.ExportData
{
    public class ExportAllUnitsDTO
    {
        public string Tower { get; set; }
        public string Floor { get; set; }
        public string Unit { get; set; }
        public string RentableArea { get; set; }
        public string Type { get; set; }

        public string Tenant { get; set; }
        public object Availability { get; set; }
        public string AskingPrice { get; set; }
        public string InPlaceRent { get; set; }
        public DateTime? ExpirationDate { get; set; }
    }
}
