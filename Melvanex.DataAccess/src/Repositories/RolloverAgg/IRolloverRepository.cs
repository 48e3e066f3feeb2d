/*
 * Declares the two rollover reads, each narrowed by asset ids, cities, market ids and an optional
 * broker id.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using Melvanex.Domain.Aggregates.RolloverAgg;

namespace Melvanex.DataAccess.Repositories.RolloverAgg
{
    /// <summary>
    /// Contract expiries over time.
    /// </summary>
    public interface IRolloverRepository
    {
        Task<IEnumerable<RolloverItem>> Get(int[] assetIds, string[] cities, int[] marketIds, int? brokerId);

        /// <summary>
        /// Same filters as Get, returning detail rows.
        /// </summary>
        Task<IEnumerable<RolloverItemDetails>> GetDetails(int[] assetIds, string[] cities, int[] marketIds, int? brokerId);
    }
}
