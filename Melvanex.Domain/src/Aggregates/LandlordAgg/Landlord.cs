using Melvanex.Domain.Aggregates.LocationAgg;

namespace Melvanex.Domain.Aggregates.LandlordAgg
{
    /// <summary>
    /// A landlord company that owns assets, kept per broker.
    /// </summary>
    public class Landlord
    {
        public int Id { get; set; }

        public int BrokerId { get; set; }

        public string Name { get; set; }

        public string ShortName { get; set; }

        public string Notes { get; set; }

        public int IndustryId { get; set; }

        public Location Location { get; set; }
    }
}
