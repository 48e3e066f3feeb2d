/*
 * Builds the deal export rows with one SQL query, then turns three json columns of each row into
 * lists. The query joins each deal to its client and to its localized industry, stage, type and
 * dead-stage texts. Correlated subqueries gather space types, markets and contacts into json
 * arrays, which a private Row subclass carries. Filters shared with the deal list come from
 * DealRepository.FilterSql, and the sort column always comes from a fixed map, never from caller
 * text.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Melvanex.DataAccess.Base;
using Melvanex.DataAccess.Repositories.DealAgg;
using Melvanex.Domain.Aggregates.DealAgg;
using Melvanex.Infrastructure.Logging.Base;
using Newtonsoft.Json;

namespace Melvanex.DataAccess.Repositories.ExportDataAgg
{
    /// <summary>
    /// Deal rows for the exports, from "deals" with the client, the texts in the user's locale and
    /// the deal's space types, markets and contacts (read as json arrays).
    /// </summary>
    public class ExportDataRepository : RepositoryBase, IExportDataRepository
    {
        private static readonly ILogger Logger = LoggerFactory.CreateLog();

        /// <summary>
        /// The sort keys the deal list knows; any other key sorts by tenant name.
        /// </summary>
        private static readonly Dictionary<string, string> SortColumns = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase)
        {
            { "name", "c.name" },
            { "stage", "stage" },
            { "type", "dealtype" },
            { "industry", "industry" },
            { "startDate", "d.startdate" },
            { "area", "COALESCE(d.rentableareadiscrete, d.rentableareamin)" }
        };

        public ExportDataRepository(string connectionStringName = DefaultConnectionName)
            : base(connectionStringName)
        {
        }

        /// <summary>
        /// Live deals in the given stages; an empty stage list means the dead deals of any stage.
        /// Empty filter arrays do not filter; broker, assets, cities and markets filter as the deal list does.
        /// </summary>
        public async Task<IEnumerable<ExportDeal>> GetDeals(int? brokerId, int[] dealStageIds, int[] spaceTypes, int[] industries, int? areaFrom, int? areaTo, int[] assetIds, string sortBy, int sortDirection, int localeId, int[] markets, string[] cities)
        {
            // Null stages are logged as an empty list.
            Logger.Debug($"ExportDataRepository: getting deals of broker {brokerId} in stages [{string.Join(",", dealStageIds ?? new int[0])}]");
            // sortBy null is checked first because Dictionary throws on a null key. Keys match
            // case-insensitively, and an unknown key such as "date" falls back to the client name.
            if (sortBy == null || !SortColumns.TryGetValue(sortBy, out var orderBy))
            {
                orderBy = SortColumns["name"];
            }

            // The stage test reads as (no stages and dead) or (listed stage and live), since AND
            // binds before OR: stages [1,2] exclude a live stage-3 deal and every dead deal. The
            // area test is an overlap: a deal of 200 to 500 passes 400 to 1000, and a deal with no
            // area fails any given bound. sortDirection 1 sorts descending and any other value
            // ascending, with d.id breaking ties. Null arrays are sent as empty ones: for stages
            // that selects dead deals, and for space types and industries it turns the filter off.
            // markets goes as marketIds, the name DealStatsRepository also passes with FilterSql.
            var rows = await QueryAsync<Row>(
                @"SELECT c.name AS TenantName, c.location->>'City' AS TenantCity, c.location->>'Street' AS TenantStreet,
                         c.location->>'StreetAddress' AS TenantStreetAddress, c.notes AS Notes, il.display AS Industry,
                         sl.name AS Stage, tl.name AS DealType, d.rentableareadiscrete, d.rentableareamin, d.rentableareamax,
                         d.startdate, d.dateexecuted AS ExecutedDate, d.datedead AS DeadDate,
                         ol.name AS DealDeadStageOutcome, rl.name AS DealDeadStageReason, i.notes AS DeadNotes,
                         (SELECT MAX(mc.endsat) FROM mastercontracts mc WHERE mc.clientid = d.clientid AND NOT mc.isarchived) AS ContractLeaseEnd,
                         (SELECT json_agg(json_build_object('Name', st.text) ORDER BY st.text)
                          FROM dealspacetypes ds JOIN spacetypelocales st ON st.id = ds.spacetypeid AND st.localeid = @localeId
                          WHERE ds.dealid = d.id) AS SpaceTypesJson,
                         (SELECT json_agg(json_build_object('DealId', dm.dealid, 'MarketId', dm.marketid, 'Market', row_to_json(m)) ORDER BY m.name)
                          FROM dealmarkets dm JOIN markets m ON m.id = dm.marketid
                          WHERE dm.dealid = d.id) AS MarketsJson,
                         (SELECT json_agg(json_build_object('DealId', dr.dealid, 'RepresentativeId', dr.representativeid, 'Details', row_to_json(r)) ORDER BY r.name)
                          FROM dealrepresentatives dr JOIN representatives r ON r.id = dr.representativeid
                          WHERE dr.dealid = d.id) AS RepresentativesJson
                  FROM deals d
                  JOIN clients c ON c.id = d.clientid
                  LEFT JOIN industrylocales il ON il.id = c.industryid AND il.localeid = @localeId
                  LEFT JOIN dealstagelocales sl ON sl.id = d.dealstageid AND sl.localeid = @localeId
                  LEFT JOIN dealtypelocales tl ON tl.id = d.dealtypeid AND tl.localeid = @localeId
                  LEFT JOIN dealdeadstageinformations i ON i.dealid = d.id
                  LEFT JOIN dealdeadstageoutcomelocales ol ON ol.id = i.outcomeid AND ol.localeid = @localeId
                  LEFT JOIN dealdeadstagereasonlocales rl ON rl.id = i.reasonid AND rl.localeid = @localeId
                  WHERE " + DealRepository.FilterSql + @"
                    AND (cardinality(@stages) = 0 AND d.datedead IS NOT NULL OR d.dealstageid = ANY(@stages) AND d.datedead IS NULL)
                    AND (cardinality(@spaceTypes) = 0 OR EXISTS (SELECT 1 FROM dealspacetypes ds WHERE ds.dealid = d.id AND ds.spacetypeid = ANY(@spaceTypes)))
                    AND (cardinality(@industries) = 0 OR c.industryid = ANY(@industries))
                    AND (@areaFrom IS NULL OR COALESCE(d.rentableareamax, d.rentableareadiscrete) >= @areaFrom)
                    AND (@areaTo IS NULL OR COALESCE(d.rentableareamin, d.rentableareadiscrete) <= @areaTo)
                  ORDER BY " + orderBy + (sortDirection == 1 ? " DESC" : string.Empty) + ", d.id",
                new
                {
                    brokerId,
                    stages = dealStageIds ?? new int[0],
                    spaceTypes = spaceTypes ?? new int[0],
                    industries = industries ?? new int[0],
                    areaFrom,
                    areaTo,
                    assetIds = assetIds ?? new int[0],
                    localeId,
                    marketIds = markets ?? new int[0],
                    cities = cities ?? new string[0]
                }).ConfigureAwait(false);

            // json_agg over no rows yields NULL, so a deal without space types, markets or
            // contacts gets a null list, not an empty one.
            foreach (var row in rows)
            {
                row.SpaceTypes = Parse<ExportDealSpaceType>(row.SpaceTypesJson);
                row.Markets = Parse<DealMarket>(row.MarketsJson);
                row.Representatives = Parse<DealRepresentative>(row.RepresentativesJson);
            }

            // Rows are returned as the ExportDeal base type, with their json strings still
            // attached.
            return rows;
        }

        private static List<T> Parse<T>(string json)
        {
            return json == null ? null : JsonConvert.DeserializeObject<List<T>>(json);
        }

        /// <summary>
        /// An export row with its collections as read, json arrays of the entities' shapes.
        /// </summary>
        private class Row : ExportDeal
        {
            /// <summary>
            /// Filled by Dapper from the query's SpaceTypesJson alias, matched by name.
            /// </summary>
            public string SpaceTypesJson { get; set; }

            public string MarketsJson { get; set; }

            public string RepresentativesJson { get; set; }
        }
    }
}
