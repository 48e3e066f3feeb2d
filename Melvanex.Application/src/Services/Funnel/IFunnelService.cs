/*
 * Returns deal funnel statistics filtered by asset ids, market ids and cities.
 */
using System.Threading.Tasks;
using Melvanex.Application.DTO.FunnelAgg;

namespace Melvanex.Application.Services.Funnel
{
    public interface IFunnelService
    {
        Task<FunnelDealStatsDTO> GetDealStats(int[] assetIds, int[] marketIds, string[] cities);
    }
}
