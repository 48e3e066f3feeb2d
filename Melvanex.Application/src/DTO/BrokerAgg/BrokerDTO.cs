/*
 * Carries a broker's basic data, address, state, currency, logo details and payment period for
 * reading back to callers. The location object is created with the instance. ToString flattens the
 * fields into one labelled string.
 */
using Melvanex.Application.DTO.LocationAgg;
using Melvanex.Domain.Aggregates.BrokerAgg;

namespace Melvanex.Application.DTO.BrokerAgg
{
    public class BrokerDTO
    {
        public int Id { get; set; }
        //basic info
        public string Name { get; set; }
        /// <summary>
        /// Created with the instance, so Location is non-null unless a caller assigns null;
        /// ToString still checks for null before reading the address.
        /// </summary>
        public LocationDTO Location { get; set; } = new LocationDTO();
        public BrokerStateDTO State { get; set; }
        public string Currency { get; set; }
        public string LogoImageUrl { get; set; }
        public string LogoImageContentType { get; set; }
        public PaymentPeriods PaymentPeriodType { get; set; }

        public override string ToString()
        {
            // Only the address and logo url parts end with a space, so Id 5 and Name Acme start
            // the text as "Id: 5Name: Acme".
            return $"Id: {Id}" +
                   $"Name: {Name}" +
                   (Location != null
                       ? $"Address: {Location.CountryId + " " + Location.City + " " + Location.Street + " " + Location.StreetAddress + " " + Location.PostCode} "
                       : "") +
                   $"State: {State}" +
                   $"LogoImageUrl: {LogoImageUrl} " +
                   $"LogoImageContentType: {LogoImageContentType}" +
                   $"PaymentPeriod: {PaymentPeriodType}";
        }
    }
}
