/*
 * Holds one export row per unavailable unit: location, area and type as text, the tenant, the
 * in-place rent and a nullable expiry date.
 */
using System;

namespace Melvanex.Application.DTO.ExportData
{
    public class ExportUnavailabilitiesDTO
    {
        public string Tower { get; set; }
        public string Floor { get; set; }
        public string Unit { get; set; }
        public string RentableArea { get; set; }
        public string Type { get; set; }
        public string Tenant { get; set; }
        public string InPlaceRent { get; set; }
        public DateTime ? ExpirationDate { get; set; }
    }
}
