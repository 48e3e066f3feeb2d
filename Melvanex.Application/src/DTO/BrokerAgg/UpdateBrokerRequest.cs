/*
 * Holds the input for updating an existing broker, identified by Id. Name and currency are
 * validated as on creation, and state and payment period are marked required. The address comes as
 * an UpdateLocationDTO. ToString flattens id, name, address, state, currency and payment period
 * into one string.
 */
using System.ComponentModel.DataAnnotations;
using Melvanex.Application.DTO.LocationAgg;
using Melvanex.DataAccess.ServiceAgents.File;
using Melvanex.Domain.Aggregates.BrokerAgg;

namespace Melvanex.Application.DTO.BrokerAgg
{
    public class UpdateBrokerRequest
    {
        public int Id { get; set; }
        /// <summary>
        /// Required with AllowEmptyStrings false rejects a null, empty or blank name, and
        /// StringLength limits it to 256 characters.
        /// </summary>
        [Required(AllowEmptyStrings = false)]
        [StringLength(256)]
        //basic info
        public string Name { get; set; }
        //location
        public UpdateLocationDTO Location { get; set; } = new UpdateLocationDTO();
        [Required]
        public BrokerStateDTO State { get; set; }
        [Required(AllowEmptyStrings = false)]
        [StringLength(50)]
        public string Currency { get; set; }
        /// <summary>
        /// Broker payment period
        /// </summary>
        /// <example>1 - Month, 2 - Quarter, 3 - SemiAnnual, 4 - Year</example>
        [Required]
        public PaymentPeriods PaymentPeriodType { get; set; }
        /// <summary>
        /// Skips the address part when Location is null. The other labels are joined with no
        /// separator, e.g. "State: ActiveCurrency: EUR".
        /// </summary>
        public override string ToString()
        {
            return $"Id: {Id}" +
                   $"Name: {Name}" +
                   (Location != null
                       ? $"Address: {Location.CountryId + " " + Location.City + " " + Location.Street + " " + Location.StreetAddress + " " + Location.PostCode} "
                       : "") +
                   $"State: {State}" +
                   $"Currency: {Currency}" +
                   $"PaymentPeriodType: {PaymentPeriodType}";
        }
    }
}
