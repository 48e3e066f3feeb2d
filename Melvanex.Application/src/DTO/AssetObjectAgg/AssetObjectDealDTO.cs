/*
 * Describes an asset object for a deal view, with names, market, location and its units. Units
 * starts empty, while Location has no default and can be null.
 */
using System.Collections.Generic;
using System.Linq;
using Melvanex.Application.DTO.LocationAgg;
using Melvanex.Application.DTO.SpaceAgg;

namespace Melvanex.Application.DTO.AssetObjectAgg
{
    public class AssetObjectDealDTO
    {
        public int AssetId { get; set; }
        public int AssetObjectId { get; set; }
        public string AssetName { get; set; }
        public string AssetObjectName { get; set; }
        public string AssetMarketName { get; set; }
        public LocationDTO Location { get; set; }
        public IEnumerable<SpaceDealDTO> Units { get; set; } = Enumerable.Empty<SpaceDealDTO>();
    }
}
