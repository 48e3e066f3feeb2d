/*
 * Address shapes for a location: one validated for updates, one plain for output. Both hold
 * country, city, street, number, post code and optional coordinates, and both render the same
 * one-line address text.
 */
using System.ComponentModel.DataAnnotations;

namespace Melvanex.Application.DTO.LocationAgg
{
    public class UpdateLocationDTO
    {
        /// <summary>
        /// Range ignores null, so CountryId may be omitted; a given value must lie in 1 to 4
        /// inclusive.
        /// </summary>
        [Range(1, 4)]
        public int? CountryId { get; set; }

        [StringLength(80)]
        public string City { get; set; }

        [StringLength(100)]
        public string Street { get; set; }

        [StringLength(10)]
        public string StreetAddress { get; set; }

        [StringLength(10)]
        public string PostCode { get; set; }

        public decimal? Latitude { get; set; }
        public decimal? Longitude { get; set; }

        /// <summary>
        /// Concatenation turns a null CountryId or null strings into empty text while keeping the
        /// single-space separators, so a fully empty location gives "Address: " followed by five
        /// spaces.
        /// </summary>
        public override string ToString()
        {
            return $"Address: {CountryId + " " + City + " " + Street + " " + StreetAddress + " " + PostCode} ";
        }
    }

    public class LocationDTO
    {
        public int? CountryId { get; set; }

        public string City { get; set; }

        public string Street { get; set; }

        public string StreetAddress { get; set; }

        public string PostCode { get; set; }

        public decimal? Latitude { get; set; }
        public decimal? Longitude { get; set; }

        public override string ToString()
        {
            return $"Address: {CountryId + " " + City + " " + Street + " " + StreetAddress + " " + PostCode} ";
        }
    }
}
