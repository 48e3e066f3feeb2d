using System.Threading.Tasks;
using Melvanex.Domain.Aggregates.AssetAgg;

namespace Melvanex.DataAccess.Repositories.AssetAgg
{
    /// <summary>
    /// Area and occupancy statistics of assets.
    /// </summary>
    public interface IAssetStatisticsRepository
    {
        Task<AssetExtendedStatistics> GetExtendedAsync(int? assetId, int? brokerId);

        Task<AssetExtendedStatistics> GetByIdAsync(int assetId);
    }
}
