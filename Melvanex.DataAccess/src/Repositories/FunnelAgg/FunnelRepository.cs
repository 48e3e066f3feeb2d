/*
 * Counts deals for the funnel in one aggregate query. Every deal created on or after the start
 * date counts as an inquiry, and the same set is split by current stage id into viewing,
 * negotiating, under-offer and executed counts. Broker, asset, market and city filtering comes
 * from the shared DealRepository.FilterSql text.
 */
using System;
using System.Threading.Tasks;
using Melvanex.DataAccess.Base;
using Melvanex.DataAccess.Repositories.DealAgg;
using Melvanex.Domain.Aggregates.FunnelAgg;

namespace Melvanex.DataAccess.Repositories.FunnelAgg
{
    /// <summary>
    /// The deal funnel: deals created since a date (every deal starts as an inquiry) and how many
    /// of them are now in each later stage, over the dashboard filters.
    /// </summary>
    public class FunnelRepository : RepositoryBase, IFunnelRepository
    {
        public FunnelRepository(string connectionStringName = DefaultConnectionName)
            : base(connectionStringName)
        {
        }

        public Task<FunnelDealStats> GetDealStats(DateTime fromDate, int[] assetIds, int[] marketIds, string[] cities, int? brokerId)
        {
            // An aggregate without GROUP BY returns exactly one row, so every count is 0 when
            // nothing matches. For example, 10 deals since fromDate, 3 now at stage 2, give 10
            // inquiries and 3 viewings. Null arrays become empty ones so the filter SQL always
            // gets an array.
            return QueryFirstOrDefaultAsync<FunnelDealStats>(
                @"SELECT COUNT(*)::int AS TotalInquiryCount,
                         (COUNT(*) FILTER (WHERE d.dealstageid = 2))::int AS TotalViewingCount,
                         (COUNT(*) FILTER (WHERE d.dealstageid = 3))::int AS TotalNegotiatingCount,
                         (COUNT(*) FILTER (WHERE d.dealstageid = 6))::int AS TotalUnderOfferCount,
                         (COUNT(*) FILTER (WHERE d.dealstageid = 4))::int AS TotalExecutedCount
                  FROM deals d
                  JOIN clients c ON c.id = d.clientid
                  WHERE d.datecreated >= @fromDate AND " + DealRepository.FilterSql,
                new
                {
                    fromDate,
                    brokerId,
                    assetIds = assetIds ?? new int[0],
                    cities = cities ?? new string[0],
                    marketIds = marketIds ?? new int[0]
                });
        }
    }
}
