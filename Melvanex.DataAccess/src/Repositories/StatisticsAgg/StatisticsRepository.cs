using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Dapper;
using Melvanex.DataAccess.Base;
using Melvanex.DataAccess.Repositories.ContractAgg;
using Melvanex.Domain.Aggregates.StatisticsAgg;

namespace Melvanex.DataAccess.Repositories.StatisticsAgg
{
    /// <summary>
    /// Dashboard statistics over undeleted deals, live ones by stage, dead ones by their dead date
    /// (tables deals, dealspacetypes, dealmarkets, dealoptions, dealoptionobjects, assetobjects,
    /// dealdeadstageinformations) and over leases.
    /// A deal's area is its discrete area, else its maximum, else its minimum; its assets (and
    /// their cities) are those of the buildings of its options. Relative counts and areas are percentages of all deals counted.
    /// </summary>
    public class StatisticsRepository : RepositoryBase, IStatisticsRepository
    {
        private const string DealsSql =
            @"SELECT d.* FROM (SELECT *, COALESCE(rentableareadiscrete, rentableareamax, rentableareamin, 0) AS area FROM deals) d
              LEFT JOIN clients cl ON cl.id = d.clientid
              WHERE NOT d.isdeleted AND (cardinality(@stages) = 0 AND d.datedead IS NOT NULL OR d.dealstageid = ANY(@stages) AND d.datedead IS NULL)
                AND (@brokerId IS NULL OR d.brokerid = @brokerId)
                AND (@areaFrom IS NULL OR d.area >= @areaFrom)
                AND (@areaTo IS NULL OR d.area <= @areaTo)
                AND (@nospaceTypes OR EXISTS (SELECT 1 FROM dealspacetypes t WHERE t.dealid = d.id AND t.spacetypeid = ANY(@spaceTypes)))
                AND (@noindustries OR cl.industryid = ANY(@industries))
                AND (@noassetIds AND @nocities OR EXISTS (
                      SELECT 1 FROM dealoptions o
                      JOIN dealoptionobjects oo ON oo.dealoptionid = o.id
                      JOIN assetobjects ao ON ao.id = oo.assetobjectid
                      JOIN assets a ON a.id = ao.assetid
                      WHERE o.dealid = d.id AND (@noassetIds OR a.id = ANY(@assetIds)) AND (@nocities OR a.location->>'City' = ANY(@cities))))
                AND (@nomarkets OR EXISTS (SELECT 1 FROM dealmarkets dm WHERE dm.dealid = d.id AND dm.marketid = ANY(@markets)))
                AND (@noleadUsers OR d.leaduserid = ANY(@leadUsers))
                AND (@nodealTypes OR d.dealtypeid = ANY(@dealTypes))";

        public StatisticsRepository(string connectionStringName = DefaultConnectionName)
            : base(connectionStringName)
        {
        }

        /// <summary>
        /// Deals in the Inquiry (1), Viewing (2), Negotiation (3) and UnderOffer (6) stages, by
        /// stage and by type (1 new letting, 2 renewal).
        /// </summary>
        public async Task<ActiveDealsGlobalStats> GetActiveDealsGlobalStats(int? brokerId, int[] spaceTypes, int[] industries, int? areaFrom, int? areaTo, int[] assetIds, string[] cities, int[] markets, int[] leadUsers, int[] dealTypes)
        {
            var items = await GroupStats(
                DealParameters(new[] { 1, 2, 3, 6 }, brokerId, spaceTypes, industries, areaFrom, areaTo, assetIds, cities, markets, leadUsers, dealTypes),
                "dealstageid = 1", "dealstageid = 2", "dealstageid = 3", "dealstageid = 6", "dealtypeid = 1", "dealtypeid = 2", "true").ConfigureAwait(false);
            return new ActiveDealsGlobalStats
            {
                Inquiry = items[0],
                Viewing = items[1],
                Negotiation = items[2],
                UnderOffer = items[3],
                NewDeals = items[4],
                RenewalDeals = items[5],
                Total = items[6]
            };
        }

        /// <summary>
        /// Executed deals (stage 4): their number, the average days from creation to execution,
        /// the area-weighted average rent per m² agreed on execution (starting rent) and that of
        /// their master contracts' contracts now (net effective rent).
        /// </summary>
        public Task<ExecutedDealsGlobalStats> GetExecutedDealsGlobalStats(int? brokerId, int[] spaceTypes, int[] industries, int? areaFrom, int? areaTo, int[] assetIds, string[] cities, int[] markets, int[] leadUsers, int[] dealTypes)
        {
            return QueryFirstOrDefaultAsync<ExecutedDealsGlobalStats>(
                $@"WITH x AS ({DealsSql})
                   SELECT COUNT(*)::int AS TotalDealsCount,
                          COALESCE(AVG(EXTRACT(EPOCH FROM (x.dateexecuted - x.datecreated)) / 86400), 0) AS TimeToClose,
                          COALESCE((SELECT SUM(c.spacemonthlyrentcostpermeter * c.rentablearea) / NULLIF(SUM(c.rentablearea), 0)
                                    FROM contracts c WHERE c.mastercontractid IN (SELECT mastercontractid FROM x)), 0) AS NetEffectiveRent,
                          COALESCE((SELECT SUM(ec.inplacerent * ec.rentablearea) / NULLIF(SUM(ec.rentablearea), 0)
                                    FROM executedmastercontracts em JOIN executedcontracts ec ON ec.executedmastercontractid = em.id
                                    WHERE em.dealid IN (SELECT id FROM x)), 0) AS StartingRent
                   FROM x",
                DealParameters(new[] { 4 }, brokerId, spaceTypes, industries, areaFrom, areaTo, assetIds, cities, markets, leadUsers, dealTypes));
        }

        /// <summary>
        /// Dead deals (those with a dead date) by the outcome (1 competing space, 2 requirement, 3
        /// tenant, 4 other) and reason (1 location, 2 price, 3 space quality, 4 other) recorded when
        /// they died.
        /// </summary>
        public async Task<DeadDealsGlobalStats> GetDeadDealsGlobalStats(int? brokerId, int[] spaceTypes, int[] industries, int? areaFrom, int? areaTo, int[] assetIds, string[] cities, int[] markets, int[] leadUsers, int[] dealTypes)
        {
            var items = await GroupStats(
                DealParameters(new int[0], brokerId, spaceTypes, industries, areaFrom, areaTo, assetIds, cities, markets, leadUsers, dealTypes),
                "outcomeid = 1", "outcomeid = 2", "outcomeid = 3", "outcomeid = 4", "reasonid = 1", "reasonid = 2", "reasonid = 3", "reasonid = 4", "true").ConfigureAwait(false);
            return new DeadDealsGlobalStats
            {
                TotalDealsCount = items[8].TotalCount,
                OutcomeCompletingSpace = items[0],
                OutcomeRequirement = items[1],
                OutcomeTenant = items[2],
                OutcomeOther = items[3],
                ReasonLocation = items[4],
                ReasonPrice = items[5],
                ReasonSpaceQuality = items[6],
                ReasonOther = items[7]
            };
        }

        /// <summary>
        /// Over the spaces the contract search finds: the number of master contracts, their area
        /// and the area-weighted average remaining term in years of those with an end date.
        /// </summary>
        public Task<ActiveTenantsGlobalStats> GetActiveTenantsGlobalStats(int[] assetIds, int? brokerId, int status, decimal? priceFrom, decimal? priceTo, DateTime? expFrom, DateTime? expTo, DateTime? startsFrom, DateTime? startsTo, string name, int[] towers, int[] officeTypes, int[] industries, string[] cities, int[] markets)
        {
            return QueryFirstOrDefaultAsync<ActiveTenantsGlobalStats>(
                @"SELECT COUNT(DISTINCT m.id)::int AS Leases, SUM(c.rentablearea) AS RentableArea,
                         SUM(c.rentablearea * EXTRACT(EPOCH FROM (m.endsat - @now)) / 31557600) FILTER (WHERE m.endsat > @now)
                           / NULLIF(SUM(c.rentablearea) FILTER (WHERE m.endsat > @now), 0) AS WALT"
                + ContractSearchFilter.FromWhere,
                ContractSearchFilter.Parameters(assetIds, brokerId, status, priceFrom, priceTo, expFrom, expTo, startsFrom, startsTo, name, towers, officeTypes, industries, cities, markets));
        }

        private static DynamicParameters DealParameters(int[] stages, int? brokerId, int[] spaceTypes, int[] industries, int? areaFrom, int? areaTo, int[] assetIds, string[] cities, int[] markets, int[] leadUsers, int[] dealTypes)
        {
            return new DynamicParameters(new { stages, brokerId, areaFrom, areaTo })
                .AddList("spaceTypes", spaceTypes).AddList("industries", industries).AddList("assetIds", assetIds).AddList("cities", cities)
                .AddList("markets", markets).AddList("leadUsers", leadUsers).AddList("dealTypes", dealTypes);
        }

        /// <summary>
        /// Count and area of the matching deals (with their dead-stage information) meeting each
        /// condition, as percentages of all of them too.
        /// </summary>
        private async Task<StatsItem[]> GroupStats(DynamicParameters parameters, params string[] conditions)
        {
            var columns = string.Join(", ", conditions.Select((condition, i) =>
                $"COUNT(*) FILTER (WHERE {condition}) AS count{i}, COALESCE(SUM(area) FILTER (WHERE {condition}), 0) AS area{i}"));
            var row = (IDictionary<string, object>)await QueryFirstOrDefaultAsync<object>(
                $@"SELECT {columns}, COUNT(*) AS total, SUM(area) AS totalarea
                   FROM ({DealsSql}) d LEFT JOIN dealdeadstageinformations i ON i.dealid = d.id",
                parameters).ConfigureAwait(false);
            var total = Convert.ToDecimal(row["total"]);
            var totalArea = Convert.ToDecimal(row["totalarea"] ?? 0m);
            return conditions.Select((condition, i) =>
            {
                var count = Convert.ToInt32(row["count" + i]);
                var area = Convert.ToDecimal(row["area" + i]);
                return new StatsItem
                {
                    TotalCount = count,
                    TotalArea = area,
                    RelativeCount = total == 0 ? 0 : Math.Round(count * 100m / total, 2),
                    RelativeArea = totalArea == 0 ? 0 : Math.Round(area * 100m / totalArea, 2)
                };
            }).ToArray();
        }
    }
}
