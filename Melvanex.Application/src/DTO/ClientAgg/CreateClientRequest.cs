/*
 * Holds the input for creating a client, checked by data annotations, and renders it as one string
 * through ToString.
 */
using System.ComponentModel.DataAnnotations;
using Melvanex.Application.DTO.LocationAgg;

namespace Melvanex.Application.DTO.ClientAgg
{
    public class CreateClientRequest
    {
        [Required]
        [StringLength(255)]
        //basic data
        public string Name { get; set; }
        [StringLength(100)]
        public string ShortName { get; set; }
        /// <summary>
        /// IndustryId must be 1 or more. BrokerId may be omitted, since Range passes a null value,
        /// but a supplied BrokerId must also be at least 1.
        /// </summary>
        [Required]
        [Range(1, int.MaxValue)]
        public int IndustryId { get; set; }
        [Range(1, int.MaxValue)]
        public int? BrokerId { get; set; }
        //location
        public UpdateLocationDTO Location { get; set; } = new UpdateLocationDTO();

        /// <summary>
        /// Reads Location with no null check and relies on the property initializer to supply an
        /// instance; the address fields are joined with single spaces.
        /// </summary>
        public override string ToString()
        {
            return $"Name: {Name}" +
                   $"Address: {Location.CountryId +" "+ Location.City +" "+ Location.Street + " "+ Location.StreetAddress + " "+ Location.PostCode} " +
                   $"BrokerId: {BrokerId}" +
                   $"Name: {Name}";
        }
    }
}
