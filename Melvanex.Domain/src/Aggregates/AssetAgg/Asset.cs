using System.Collections.Generic;
using Melvanex.Domain.Aggregates.LocationAgg;

namespace Melvanex.Domain.Aggregates.AssetAgg
{
    /// <summary>
    /// A real-estate asset of one broker, made of buildings (asset objects), floors and spaces.
    /// </summary>
    public class Asset : IBrokerSpecific
    {
        public int Id { get; set; }

        public int BrokerId { get; set; }

        public AssetState State { get; set; }

        public string Name { get; set; }

        public string BrokerDatabaseRecordId { get; set; }

        public string Description { get; set; }

        public string Notes { get; set; }

        public string MainImageUrl { get; set; }

        public string MainImageContentType { get; set; }

        public int MarketId { get; set; }

        public Location Location { get; set; }

        public IEnumerable<AssetLandlord> Landlords { get; set; }

        /// <summary>
        /// Forgets the main image; the caller removes the blob itself.
        /// </summary>
        public void ResetImage()
        {
            MainImageUrl = null;
            MainImageContentType = null;
        }
    }
}
