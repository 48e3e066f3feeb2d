using System;
using System.Collections.Generic;
using Melvanex.Domain.Aggregates.LocationAgg;

namespace Melvanex.Domain.Aggregates.AssetObjectAgg
{
    /// <summary>
    /// A building with the spaces in it that fit a deal's market, space types and area.
    /// </summary>
    public class AssetObjectDeal
    {
        public int AssetId { get; set; }

        public int AssetObjectId { get; set; }

        public string AssetName { get; set; }

        public string AssetObjectName { get; set; }

        public string AssetMarketName { get; set; }

        public Location Location { get; set; }

        public IEnumerable<AssetObjectDealUnit> Units { get; set; }
    }

    /// <summary>
    /// One fitting space of an <see cref="AssetObjectDeal"/>.
    /// </summary>
    public class AssetObjectDealUnit
    {
        public int SpaceId { get; set; }

        public int? UnitNumber { get; set; }

        public string TextNumber { get; set; }

        public string Floor { get; set; }

        public decimal RentableArea { get; set; }

        public DateTime Availabilty { get; set; }
    }
}
