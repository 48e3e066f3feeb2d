using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace Melvanex.DataAccess.Repositories.SpaceAvailabilityAgg
{
    /// <summary>
    /// Daily total and available area per asset.
    /// </summary>
    public interface ISpaceAvailabilityStatsRepository
    {
        /// <summary>
        /// Totals per date over the matching assets.
        /// </summary>
        Task<IEnumerable<SpaceAvailabilityStats>> GetStatsAsync(int[] assets, int[] markets, string[] cities, int? brokerId);

        /// <summary>
        /// Writes (or rewrites) the asset's row for the date from its current spaces.
        /// </summary>
        void SetupAvailabilityStatsForAsset(DateTime date, int assetId, int brokerId);
    }
}
