/*
 * Extends the basic client update with state, notes and address, so one request can change the
 * whole client. ToString covers the inherited fields as well.
 */
using System.ComponentModel.DataAnnotations;
using Melvanex.Application.DTO.LocationAgg;

namespace Melvanex.Application.DTO.ClientAgg
{
    /// <summary>
    /// Range(1, 2) on State accepts only enum values whose underlying number is 1 or 2, so a value
    /// of 0 or 3 fails validation.
    /// </summary>
    public class UpdateClientRequest : UpdateClientBasicDataRequest
    {
        /// <summary>
        /// State of client
        /// For now there are only Active and Archived
        /// </summary>
        [Range(1, 2)]
        [Required]
        public ClientStateDTO State { get; set; }
        [StringLength(500)]
        public string Notes { get; set; }
        public UpdateLocationDTO Location { get; set; } = new UpdateLocationDTO();
        /// <summary>
        /// Adds the address part only when Location is non-null, so a request that sets Location to
        /// null still prints.
        /// </summary>
        public override string ToString()
        {
            return $"Id: {Id}" +
                   $"Name: {Name}" +
                   (Location != null
                       ? $"Address: {Location.CountryId +" "+ Location.City + " " + Location.Street + " "+ Location.StreetAddress + " "+ Location.PostCode} "
                       : "") +
                   $"State: {State}" +
                   $"BrokerId: {BrokerId}" +
                   $"Name: {Name}" +
                   $"ShortName: {ShortName}" +
                   $"IndustryId: {IndustryId}" +
                   $"Notes: {Notes}";
        }
    }
}
