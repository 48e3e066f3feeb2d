using System.Threading.Tasks;
using System;
using Melvanex.Domain.Aggregates.FunnelAgg;

namespace Melvanex.DataAccess.Repositories.FunnelAgg
{
    /// <summary>
    /// Deal counts per stage for the funnel.
    /// </summary>
    public interface IFunnelRepository
    {
        Task<FunnelDealStats> GetDealStats(DateTime fromDate, int[] assetIds, int[] marketIds, string[] cities, int? brokerId);
    }
}
