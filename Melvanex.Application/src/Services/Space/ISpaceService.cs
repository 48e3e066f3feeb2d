/*
 * Declares space operations scoped by asset and, for creation and listing, by asset object and
 * floor; searches and statistics instead take a shared SpaceSearchCriteriaRequest.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using Melvanex.Application.DTO.SpaceAgg;

namespace Melvanex.Application.Services.Space
{
    public interface ISpaceService
    {
        Task<SpaceBaseDTO> CreateAsync(int assetId, int assetObjectId, int floorId, CreateSpaceRequest request);
        Task<SpaceBaseDTO> UpdateAsync(int id, int assetId, int assetObjectId, int floorId, UpdateSpaceRequest request);
        /// <summary>
        /// DeleteAsync and GetByIdAsync take the space id before assetId, while Archive, UnArchive
        /// and CheckRequirementsForArchiving take assetId first; both are int, so a swap compiles.
        /// </summary>
        Task DeleteAsync(int id, int assetId);
        Task<SpaceDTO> GetByIdAsync(int id, int assetId);
        Task<IEnumerable<SpaceBaseDTO>> GetSpacesForAssetAsync(int assetId);
        Task<IEnumerable<SpaceBaseDTO>> GetSpacesForAssetObjectAsync(int assetId, int assetObjectId);
        Task<IEnumerable<SpaceBaseDTO>> GetSpacesForFloorAsync(int assetId, int assetObjectId, int floorId);
        Task<SpaceSearchResponse> FindByCriteriaAsync(SpaceSearchCriteriaRequest searchCriteria);
        Task<FullSpaceDTO> GetFullByIdAsync(int id, int assetId);
        /// <summary>
        /// Only a request is passed, so the target space's identity must be carried inside it.
        /// </summary>
        Task<SpaceBaseDTO> UpdateBasicDataAsync(UpdateSpaceBasicDataRequest request);
        Task<SpaceStatsDTO> GetStatsByCriteriaAsync(SpaceSearchCriteriaRequest searchCriteria);
        Task<SpaceStatisticDTO> GetSpaceStatsAsync(SpaceSearchCriteriaRequest searchCriteria);
        Task<IEnumerable<SpaceDTO>> GetAvailableSpaces(int assetId, int assetObjectId, int[] spaceTypes);
        Task<SpaceBaseDTO> Archive(int assetId, int id);
        Task<SpaceBaseDTO> UnArchive(int assetId, int id);
        /// <summary>
        /// Takes the same (assetId, id) pair as Archive, so it can be checked first with identical
        /// arguments.
        /// </summary>
        Task<SpaceRequirentsValidationResponse> CheckRequirementsForArchiving(int assetId, int id);
    }
}
