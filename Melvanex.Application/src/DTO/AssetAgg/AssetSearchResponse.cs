/*
 * Returns the assets matched by a search as a sequence of AssetDTO.
 */
using System.Collections.Generic;

namespace Melvanex.Application.DTO.AssetAgg
{
    public class AssetSearchResponse
    {
        public IEnumerable<AssetDTO> Items { get; set; }
    }
}
