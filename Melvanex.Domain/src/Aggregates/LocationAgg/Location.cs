namespace Melvanex.Domain.Aggregates.LocationAgg
{
    /// <summary>
    /// Postal address and map position of an asset, building, broker, client or landlord.
    /// </summary>
    public class Location
    {
        public int? CountryId { get; set; }

        public string City { get; set; }

        public string Street { get; set; }

        public string StreetAddress { get; set; }

        public string PostCode { get; set; }

        public decimal? Latitude { get; set; }

        public decimal? Longitude { get; set; }
    }
}
