/*
 * Asynchronous operations on asset objects. Every single-object call takes both the object id and
 * its assetId, and there is a bulk update that replaces an asset's objects from DTOs. Queries
 * return objects for one asset, with hidden ones left out unless requested, or all objects,
 * optionally only the available ones.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using Melvanex.Application.DTO.AssetObjectAgg;
using Melvanex.Application.DTO.SpaceAgg;

namespace Melvanex.Application.Services.AssetObject
{
    public interface IAssetObjectService
    {
        Task<AssetObjectDTO> CreateAssetObjectAsync(int assetId, CreateAssetObjectRequest request);

        Task<AssetObjectDTO> UpdateAssetObjectAsync(int id, int assetId, UpdateAssetObjectRequest request);

        Task<IEnumerable<AssetObjectDTO>> UpdateAssetObjectsForAssetAsync(int assetId,
            IEnumerable<AssetObjectDTO> assetObjectDTOs);

        Task DeleteAssetObject(int id, int assetId);

        Task<AssetObjectDTO> GetAssetObjectByIdAsync(int id, int assetId);

        Task<FullAssetObjectDTO> GetFullAssetObjectByIdAsync(int id, int assetId);

        Task<IEnumerable<AssetObjectDTO>> GetAssetObjectsForAssetAsync(int assetId,
            bool includeHiddenObjects = false);

        /// <summary>
        /// Searches by market ids and unit types. Either area bound may be null to leave that side
        /// open, and availability takes a SpaceSearchAvailabilities value.
        /// </summary>
        Task<IEnumerable<AssetObjectDealDTO>> GetAssetObjectByMarketsIdAsync(IList<int> marketIds,
            IList<int> unitTypes,
            decimal? areaFrom, decimal? areaTo,
            SpaceSearchAvailabilities availability);

        Task<IEnumerable<FullAssetObjectDTO>> GetAssetObjectsAsync(bool onlyAvailable = false);
    }
}
