/*
 * Holds the input for creating a broker. Name and currency are checked by data annotations, the
 * address arrives as an UpdateLocationDTO, and an image file travels with the request. ToString
 * joins name, address, currency and payment period, leaving out the image.
 */
using System.ComponentModel.DataAnnotations;
using Melvanex.Application.DTO.LocationAgg;
using Melvanex.DataAccess.ServiceAgents.File;
using Melvanex.Domain.Aggregates.BrokerAgg;

namespace Melvanex.Application.DTO.BrokerAgg
{
    public class CreateBrokerRequest
    {
        /// <summary>
        /// With AllowEmptyStrings false, Required rejects null, empty and whitespace-only names;
        /// StringLength then caps the name at 256 characters.
        /// </summary>
        [Required(AllowEmptyStrings = false)]
        [StringLength(256)]
        //basic info
        public string Name { get; set; }
        /// <summary>
        /// The default instance keeps Location non-null when a request omits the address.
        /// </summary>
        public UpdateLocationDTO Location { get; set; } = new UpdateLocationDTO();
        [Required(AllowEmptyStrings = false)]
        [StringLength(50)]
        public string Currency { get; set; }
        /// <summary>
        /// Temp (logo; not saved in db, used for upload)
        /// </summary>
        public ImageFile Image { get; set; }
        /// <summary>
        /// Broker payment period
        /// </summary>
        /// <example>1 - Month, 2 - Quarter, 3 - SemiAnnual, 4 - Year</example>
        public PaymentPeriods PaymentPeriodType { get; set; }
        /// <summary>
        /// The address part is added only when Location is non-null; its fields are joined with
        /// single spaces.
        /// </summary>
        public override string ToString()
        {
            return $"Name: {Name}" +
                   (Location != null
                       ? $"Address: {Location.CountryId + " " + Location.City + " " + Location.Street + " " + Location.StreetAddress + " " + Location.PostCode} "
                       : "") +
                   $"Currency: {Currency}" +
                   $"PaymentPeriodType: {PaymentPeriodType}";
        }
    }
}
