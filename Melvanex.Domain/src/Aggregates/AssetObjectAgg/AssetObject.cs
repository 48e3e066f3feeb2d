/*
 * Holds one building of an asset: its ids, owning broker, name, location, stacking-plan display
 * flag and parent asset.
 */
using Melvanex.Domain.Aggregates.AssetAgg;
using Melvanex.Domain.Aggregates.LocationAgg;

namespace Melvanex.Domain.Aggregates.AssetObjectAgg
{
    /// <summary>
    /// A building (tower) of an asset.
    /// </summary>
    public class AssetObject : IBrokerSpecific
    {
        /// <summary>
        /// StackingPlanRepository.Get takes this id as assetObjectId, together with AssetId.
        /// </summary>
        public int Id { get; set; }

        public int AssetId { get; set; }

        public int BrokerId { get; set; }

        public string Name { get; set; }

        public bool IsDisplayOnStackingPlan { get; set; }

        public Location Location { get; set; }

        public Asset Asset { get; set; }
    }
}
