/*
 * Computes the dashboard deal figures, partly with its own SQL and partly through a deal
 * repository and a change repository built on the same connection string name. Stage areas and
 * daily activity come from aggregate queries, and top deals reuse the deal search. Recent deals
 * come from the change log and are joined in memory to client names. The methods share no state
 * beyond the two repositories, so they can be called in any order.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Melvanex.DataAccess.Base;
using Melvanex.DataAccess.Repositories.JournalAgg;
using Melvanex.Domain.Aggregates.DealAgg;
using Melvanex.Domain.Aggregates.JournalAgg;

namespace Melvanex.DataAccess.Repositories.DealAgg
{
    /// <summary>
    /// Deal statistics for the dashboards, over live (not dead, not deleted) deals; a null broker
    /// id means any broker.
    /// </summary>
    public class DealStatsRepository : RepositoryBase, IDealStatsRepository
    {
        private const int TopDealCount = 5;
        private const int RecentDealCount = 10;
        /// <summary>
        /// Activity window in days, today included: 30 makes the window start 29 days before
        /// today's midnight.
        /// </summary>
        private const int ActivityDays = 30;

        private readonly DealRepository _dealRepository;
        private readonly MultiChangeRepository _multiChangeRepository;

        public DealStatsRepository(string connectionStringName = DefaultConnectionName)
            : base(connectionStringName)
        {
            _dealRepository = new DealRepository(connectionStringName);
            _multiChangeRepository = new MultiChangeRepository(connectionStringName);
        }

        /// <summary>
        /// The area the live deals of each stage ask for (the discrete area, else the maximum, else the minimum).
        /// </summary>
        public async Task<DealsStagesStats> GetDealStagesStats(int[] assetIds, int[] marketIds, string[] cities, int? brokerId)
        {
            // Each live deal adds its discrete area, else its maximum, else its minimum. SUM skips
            // deals with none of the three, and the outer COALESCE turns a stage whose deals all
            // lack an area into 0. Null filter arrays are sent as empty arrays.
            var areas = (await QueryAsync<(int Stage, decimal Area)>(
                @"SELECT d.dealstageid, COALESCE(SUM(COALESCE(d.rentableareadiscrete, d.rentableareamax, d.rentableareamin)), 0)
                  FROM deals d
                  JOIN clients c ON c.id = d.clientid
                  WHERE d.datedead IS NULL AND " + DealRepository.FilterSql + @"
                  GROUP BY d.dealstageid",
                new
                {
                    brokerId,
                    assetIds = assetIds ?? new int[0],
                    cities = cities ?? new string[0],
                    marketIds = marketIds ?? new int[0]
                }).ConfigureAwait(false)).ToDictionary(r => r.Stage, r => r.Area);

            // A stage with no live deals has no row and reads 0; e.g. with only inquiry deals, the
            // other four stats all get 0.
            DealsStageStats Stage(DealStages stage) => new DealsStageStats { Area = areas.TryGetValue((int)stage, out var area) ? area : 0 };

            // Only these five stages are reported; sums for any other stage id are dropped.
            return new DealsStagesStats
            {
                Inquiry = Stage(DealStages.Inquiry),
                Viewing = Stage(DealStages.Viewing),
                Negotiating = Stage(DealStages.Negotiation),
                UnderOffer = Stage(DealStages.UnderOffer),
                Executed = Stage(DealStages.Executed)
            };
        }

        /// <summary>
        /// The largest live deals (by asked-for area) in the given stages.
        /// </summary>
        public Task<IEnumerable<Deal>> GetTopDeals(IList<DealStages> stages, int? brokerId, int localeId)
        {
            // Stages become their int values, or null when the list is null. Every other filter is
            // null, followed by false, the sort key "area", 1, 1, TopDealCount and the locale.
            return _dealRepository.SearchAsync(brokerId, stages?.Cast<int>().ToArray(), null, null, null, null, null, null, null, null, null,
                null, null, null, false, "area", 1, 1, TopDealCount, localeId);
        }

        /// <summary>
        /// The most recently changed deals, newest first, each with its latest edit.
        /// </summary>
        public async Task<IEnumerable<RecentDeal>> GetRecentDeals(int? brokerId)
        {
            // Picks the RecentDealCount non-deleted deals of the broker whose newest change is
            // latest; NULLS LAST puts deals whose changes all lack a timestamp at the end.
            var edits = (await _multiChangeRepository.LoadAsync(MultiChangeRepository.LastEdit(
                @"ch.entityid IN (SELECT l.entityid FROM changes l JOIN deals d ON d.id = l.entityid
                                  WHERE l.entitytype = @type AND NOT d.isdeleted AND (@brokerId IS NULL OR d.brokerid = @brokerId)
                                  GROUP BY l.entityid ORDER BY MAX(l.timestamp) DESC NULLS LAST LIMIT @count)"),
                new { type = (int)EntityType.Deal, brokerId, count = RecentDealCount }).ConfigureAwait(false)).ToList();
            // Client names come from a second query keyed by deal id; with no edits the id array
            // is empty and ANY matches nothing.
            var clientNames = (await QueryAsync<(int Id, string Name)>(
                "SELECT d.id, c.name FROM deals d JOIN clients c ON c.id = d.clientid WHERE d.id = ANY(@ids)",
                new { ids = edits.Select(e => e.EntityId).ToArray() }).ConfigureAwait(false)).ToDictionary(r => r.Id, r => r.Name);

            // One RecentDeal per edit, in the order LoadAsync returned them; a deal id without a
            // name row keeps ClientName null.
            return edits.Select(e => new RecentDeal
            {
                Id = e.EntityId,
                ClientName = clientNames.TryGetValue(e.EntityId, out var name) ? name : null,
                CorrelationId = e.CorrelationId,
                UserId = e.UserId,
                UserName = e.UserName,
                Timestamp = e.Timestamp,
                Modifications = e.Modifications
            }).ToList();
        }

        /// <summary>
        /// Per day of the last 30, how many deals entered inquiry, viewing, negotiation and under
        /// offer (by the stages' last-set dates); days without any are left out.
        /// </summary>
        public Task<IEnumerable<DealActivitiesStatsItem>> GetActivitiesStats(int? brokerId)
        {
            // LATERAL VALUES turns each deal into four (date, stage code) rows, so one deal
            // reaching two of these stages on the same day counts once in each column. A null
            // stage date fails s.at >= @from and drops out, and dead deals are not excluded here.
            return QueryAsync<DealActivitiesStatsItem>(
                @"SELECT s.at::date AS date,
                         (COUNT(*) FILTER (WHERE s.stage = 1))::int AS inquiries,
                         (COUNT(*) FILTER (WHERE s.stage = 2))::int AS viewing,
                         (COUNT(*) FILTER (WHERE s.stage = 3))::int AS negotiating,
                         (COUNT(*) FILTER (WHERE s.stage = 6))::int AS underoffer
                  FROM deals d
                  CROSS JOIN LATERAL (VALUES (d.lastsetinquirystageat, 1), (d.lastsetviewingstageat, 2),
                                             (d.lastsetnegotiatingstageat, 3), (d.lastsetunderofferstageat, 6)) s(at, stage)
                  WHERE s.at >= @from AND NOT d.isdeleted AND (@brokerId IS NULL OR d.brokerid = @brokerId)
                  GROUP BY s.at::date
                  ORDER BY 1",
                new { brokerId, from = DateTime.Today.AddDays(1 - ActivityDays) });
        }
    }
}
