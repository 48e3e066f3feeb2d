/*
 * Declares floor operations scoped by asset and asset object: every member takes assetId, all but
 * GetObjectsForAssetAsync also take assetObjectId, and a floor id comes first where one floor is
 * targeted.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using Melvanex.Application.DTO.FloorAgg;

namespace Melvanex.Application.Services.Floor
{
    public interface IFloorService
    {
        /// <summary>
        /// One call handles a whole batch of count floors and returns them as one sequence.
        /// </summary>
        Task<IEnumerable<FloorDTO>> CreateRangeAsync(int assetId, int assetObjectId, int count, bool autonumerate);
        Task<FloorDTO> UpdateAsync(int id, int assetId, int assetObjectId, UpdateFloorRequest request);
        Task<IEnumerable<FloorDTO>> UpdateFloorsForAssetObjectAsync(int assetId, int assetObjectId, IEnumerable<FloorDTO> floorDTOs);
        Task DeleteAsync(int id, int assetId, int assetObjectId);
        Task<FloorDTO> GetByIdAsync(int id, int assetId, int assetObjectId);
        Task<FullFloorDTO> GetFullObjectByIdAsync(int id, int assetId, int assetObjectId);
        Task<IEnumerable<FloorDTO>> GetObjectsForAssetAsync(int assetId);
        Task<IEnumerable<FloorDTO>> GetObjectsForAssetObjectAsync(int assetId, int assetObjectId);
    }
}
