/*
 * Declares the asset queries: a filtered list, a paged search with statistics, the value ranges of
 * one asset, the city list and global statistics. Four of the five take an optional broker id.
 * Sorting and paging use plain strings and ints.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using Melvanex.DataAccess.Base;
using Melvanex.Domain.Aggregates.AssetAgg;
using Melvanex.Domain.Aggregates.GlobalStatsAgg;

namespace Melvanex.DataAccess.Repositories.AssetAgg
{
    /// <summary>
    /// Assets, with searches and statistics over them.
    /// </summary>
    public interface IAssetRepository : IRepository<Asset>
    {
        Task<IEnumerable<Asset>> GetFiltered(int[] assets, string[] cities, int[] markets, int[] assetStates, int? brokerId);

        Task<IEnumerable<Asset>> FindByCriteriaWithStats(int? brokerId, int[] marketIds, string assetName, string assetAddress, int[] assetIds, string[] cities, string sortBy, int sortDirection, int pageNumber, int pageSize);

        Task<AssetRanges> GetAssetRanges(int assetId);

        Task<IEnumerable<string>> GetCities(int? brokerId);

        Task<GlobalStats> GetGlobalStatsAsync(int[] assetIds, string[] cities, int[] marketIds, int? brokerId);
    }
}
