using System.Collections.Generic;

namespace Melvanex.Domain.Aggregates.DealAgg
{
    /// <summary>
    /// A building of a deal option; IsFullyAssigned offers the whole building.
    /// </summary>
    public class DealOptionObject
    {
        public int Id { get; set; }

        public int DealOptionId { get; set; }

        public int AssetId { get; set; }

        public string AssetName { get; set; }

        public int AssetObjectId { get; set; }

        public string AssetObjectName { get; set; }

        public bool IsFullyAssigned { get; set; }

        public IEnumerable<DealOptionSpace> Spaces { get; set; }
    }
}
