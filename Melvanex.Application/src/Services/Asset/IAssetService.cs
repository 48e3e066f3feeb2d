/*
 * Declares the asynchronous asset operations callers depend on: reading and searching assets,
 * creating, updating and archiving them, setting or clearing their image, and reading ranges,
 * statistics, cities, markets and global stats.
 */
using System.Threading.Tasks;
using System.Collections.Generic;
using FastMapper;
using Melvanex.Application.DTO.AssetAgg;
using Melvanex.Application.DTO.GlobalStatsAgg;
using Melvanex.Application.DTO.MarketAgg;
using Melvanex.Application.Security;
using Melvanex.DataAccess.ServiceAgents.File;
using Melvanex.Domain.Aggregates.AssetAgg;
using Melvanex.Domain.Aggregates.BrokerAgg;
using Melvanex.Domain.Aggregates.ContractAgg;

namespace Melvanex.Application.Services.Asset
{
    public interface IAssetService
    {
        /// <summary>
        /// A null brokerId is allowed by the signature.
        /// </summary>
        Task<IEnumerable<AssetDTO>> GetAssetsAsync(int? brokerId);
        /// <summary>
        /// Overload of the brokerId lookup that takes a whole search request instead.
        /// </summary>
        Task<IEnumerable<AssetDTO>> GetAssetsAsync(AssetsSearchRequest request);

        Task<AssetDTO> GetAsync(int id);
        /// <summary>
        /// Returns FullAssetDTO, a separate type from the AssetDTO that GetAsync returns.
        /// </summary>
        Task<FullAssetDTO> GetFullAsync(int id);

        Task<AssetDTO> CreateAsync(CreateAssetRequest request);

        /// <summary>
        /// Returns an AssetDTO rather than a bare Task, so callers get a result back after
        /// archiving.
        /// </summary>
        Task<AssetDTO> MoveToArchiveAsync(int id);

        Task<AssetDTO> UpdateAsync(int id, UpdateAssetRequest request);

        /// <summary>
        /// Both image methods return a bare Task, so callers get no asset back.
        /// </summary>
        Task ResetImage(int assetId);
        Task SetImage(int assetId, ImageFile imageFile);

        Task<AssetRangesDTO> GetAssetRanges(int assetId);

        Task<AssetSearchResponse> FindByCriteria(AssetSearchCriteriaDTO criteria);

        /// <summary>
        /// A null assetId is allowed by the signature.
        /// </summary>
        Task<AssetExtendedStatisticsDTO> GetStatisticsAsync(int? assetId);

        Task<IEnumerable<string>> GetCities();
        Task<GlobalStatsDTO> GetGlobalStatsAsync(GlobalStatsCriteria searchCriteria);

        Task<IEnumerable<MarketDTO>> GetMarketsAsync();

        /// <summary>
        /// Returns a validation result instead of archiving, so it can be called before
        /// MoveToArchiveAsync.
        /// </summary>
        Task<AssetRequirentsValidationResponse> CheckRequirementsForArchiving(int id);
        /// <summary>
        /// Returns the same validation response type as the archiving check, for a broker change.
        /// </summary>
        Task<AssetRequirentsValidationResponse> CheckRequirementsForBrokerChanging(int id);
    }
}
