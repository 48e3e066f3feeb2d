/*
 * Extends AssetDTO with the ids of related objects, floors and spaces. Each list starts empty, so
 * callers can enumerate without null checks.
 */
using System.Collections.Generic;
using System.Linq;

namespace Melvanex.Application.DTO.AssetAgg
{
    public class CachedFullAssetDTO : AssetDTO
    {
        public IEnumerable<int> ObjectIds { get; set; } = Enumerable.Empty<int>();

        public IEnumerable<int> FloorIds { get; set; } = Enumerable.Empty<int>();

        public IEnumerable<int> SpaceIds { get; set; } = Enumerable.Empty<int>();
    }
}
