/*
 * Declares the FullSpace reads: a single lookup, a lookup by ids, a paged search and area totals.
 * Search and totals take the same filters, except that totals have no status, city, market, locale
 * or sort arguments.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Melvanex.DataAccess.Base;
using Melvanex.Domain.Aggregates.SpaceAgg;

namespace Melvanex.DataAccess.Repositories.SpaceAgg
{
    /// <summary>
    /// Spaces with their asset, object, floor and contracts.
    /// </summary>
    public interface IFullSpaceRepository : IRepository<FullSpace>
    {
        /// <summary>
        /// FullSpaceRepository requires both the id and the asset id to match and returns null when
        /// none does.
        /// </summary>
        Task<FullSpace> GetFullByKeys(int id, int assetId, int localeId);

        /// <summary>
        /// A null array yields an empty result in FullSpaceRepository.
        /// </summary>
        Task<IEnumerable<FullSpace>> GetFullByIds(int[] spaceIds);

        /// <summary>
        /// A page of spaces; pageSize 0 returns all.
        /// </summary>
        Task<IEnumerable<FullSpace>> FindByCriteriaAsync(int[] assetIds, int? brokerId, int availability, int? status, int? areaFrom, int? areaTo, decimal? askFrom, decimal? askTo, decimal? inPlaceFrom, decimal? inPlaceTo, DateTime? contractExpFrom, DateTime? contractExpTo, int? floorFrom, int? floorTo, int[] towers, int[] officeTypes, string[] cities, int[] markets, int localeId, string sortBy, int sortDirection, int pageNumber = 0, int pageSize = 0);

        Task<SpaceStats> GetSpaceStatsByCriteriaAsync(int[] assetIds, int? brokerId, int availability, int? areaFrom, int? areaTo, decimal? askFrom, decimal? askTo, decimal? inPlaceFrom, decimal? inPlaceTo, DateTime? contractExpFrom, DateTime? contractExpTo, int? floorFrom, int? floorTo, int[] towers, int[] officeTypes);
    }
}
