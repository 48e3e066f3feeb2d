/*
 * Declares the asset object queries: buildings with their matching units, a broker's objects with
 * their assets, and the ids of objects that have available space.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using Melvanex.DataAccess.Base;
using Melvanex.Domain.Aggregates.AssetObjectAgg;

namespace Melvanex.DataAccess.Repositories.AssetObjectAgg
{
    /// <summary>
    /// Asset objects (towers, buildings).
    /// </summary>
    public interface IAssetObjectRepository : IRepository<AssetObject>
    {
        /// <summary>
        /// availability is a plain int code, not an enum.
        /// </summary>
        Task<IEnumerable<AssetObjectDeal>> FindAllByMarketAndTypeIds(int? brokerId, IList<int> marketIds, IList<int> unitTypes, decimal? areaFrom, decimal? areaTo, int availability);

        Task<IEnumerable<AssetObject>> FindAllByBrokerId(int? brokerId);

        Task<IEnumerable<int>> FindAvailableIdsByBrokerId(int? brokerId);
    }
}
