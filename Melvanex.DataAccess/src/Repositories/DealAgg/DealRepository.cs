/*
 * Reads deals for the deal list and the dashboards. SearchAsync is the core: it turns the filters
 * into parameters, picks the sort column from SortColumns, and runs SearchSql, mapping each row
 * into a Deal with its client, last change and last comment. Both FindByCriteria overloads and
 * GetDealsInViewingStageStats call it with different fixed arguments. The list overload then makes
 * a second round trip with ListDetailsSql for the lead users, dead-stage records and option unit
 * numbers of only the deals on the page. The remaining methods are single queries by deal, user or
 * space.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Dapper;
using Melvanex.DataAccess.Base;
using Melvanex.DataAccess.Repositories.JournalAgg;
using Melvanex.Domain.Aggregates.ClientAgg;
using Melvanex.Domain.Aggregates.DealAgg;
using Melvanex.Domain.Aggregates.JournalAgg;
using Melvanex.Domain.Aggregates.UserAgg;
using Melvanex.Infrastructure.Logging.Base;

namespace Melvanex.DataAccess.Repositories.DealAgg
{
    /// <summary>
    /// Deals, table "deals", and the deal searches. Searches leave out deleted deals; a null broker
    /// id means any broker; empty or null filter lists do not filter.
    /// </summary>
    public class DealRepository : Repository<Deal>, IDealRepository
    {
        private static readonly ILogger Logger = LoggerFactory.CreateLog();

        /// <summary>
        /// The dashboard filters on deals d joined to their clients c: @brokerId, @assetIds (assets
        /// of the deal's option objects), @cities (the client's city), @marketIds (the deal's markets).
        /// </summary>
        internal const string FilterSql =
            @"NOT d.isdeleted
              AND (@brokerId IS NULL OR d.brokerid = @brokerId)
              AND (cardinality(@assetIds) = 0 OR EXISTS (
                    SELECT 1 FROM dealoptions o
                    JOIN dealoptionobjects oo ON oo.dealoptionid = o.id
                    JOIN assetobjects ao ON ao.id = oo.assetobjectid
                    WHERE o.dealid = d.id AND ao.assetid = ANY(@assetIds)))
              AND (cardinality(@cities) = 0 OR c.location->>'City' = ANY(@cities))
              AND (cardinality(@marketIds) = 0 OR EXISTS (
                    SELECT 1 FROM dealmarkets dm WHERE dm.dealid = d.id AND dm.marketid = ANY(@marketIds)))";

        private const string SearchSql =
            @"SELECT d.*, c.name AS clientname, il.display AS industry, c.*, lc.*, lm.*
              FROM deals d
              JOIN clients c ON c.id = d.clientid
              LEFT JOIN industrylocales il ON il.id = c.industryid AND il.localeid = @localeId
              LEFT JOIN dealstagelocales sl ON sl.id = d.dealstageid AND sl.localeid = @localeId
              LEFT JOIN dealtypelocales tl ON tl.id = d.dealtypeid AND tl.localeid = @localeId
              LEFT JOIN LATERAL (" + MultiChangeRepository.RowSql + @"
                  WHERE ch.entitytype = @dealEntity AND ch.entityid = d.id
                  ORDER BY ch.timestamp DESC NULLS LAST, ch.id DESC LIMIT 1) lc ON true
              LEFT JOIN LATERAL (" + DealCommentRepository.ItemSql + @"
                  WHERE cm.dealid = d.id ORDER BY cm.createdat DESC, cm.id DESC LIMIT 1) lm ON true
              WHERE " + FilterSql + @"
                AND (cardinality(@stages) = 0 OR d.dealstageid = ANY(@stages))
                AND (cardinality(@dealTypes) = 0 OR d.dealtypeid = ANY(@dealTypes))
                AND (cardinality(@leadUsers) = 0 OR d.leaduserid = ANY(@leadUsers))
                AND (cardinality(@tenantIds) = 0 OR d.clientid = ANY(@tenantIds))
                AND (cardinality(@dealIds) = 0 OR d.id = ANY(@dealIds))
                AND (cardinality(@names) = 0 OR c.name = ANY(@names))
                AND (cardinality(@industries) = 0 OR c.industryid = ANY(@industries))
                AND (cardinality(@spaceTypes) = 0 OR EXISTS (
                      SELECT 1 FROM dealspacetypes ds WHERE ds.dealid = d.id AND ds.spacetypeid = ANY(@spaceTypes)))
                AND (@areaFrom IS NULL OR COALESCE(d.rentableareadiscrete, d.rentableareamax, d.rentableareamin) >= @areaFrom)
                AND (@areaTo IS NULL OR COALESCE(d.rentableareadiscrete, d.rentableareamin, d.rentableareamax) <= @areaTo)
                AND (@isDead IS NULL OR (d.datedead IS NOT NULL) = @isDead)
              ORDER BY {0}, d.id
              LIMIT NULLIF(@pageSize, 0) OFFSET @offset";

        /// <summary>
        /// The lead users, the last dead-stage information and the option unit numbers of the deals
        /// @dealIds, as the full deal reads them.
        /// </summary>
        private const string ListDetailsSql =
            @"SELECT u.* FROM users u WHERE u.id IN (SELECT leaduserid FROM deals WHERE id = ANY(@dealIds));
              " + DealDeadStageInformationRepository.LocalizedSql + @" WHERE i.dealid = ANY(@dealIds) ORDER BY i.id DESC;
              SELECT o.dealid, COALESCE(s.numericnumber::text, s.textnumber) AS number
              FROM dealoptionspaces os
              JOIN dealoptionobjects oo ON oo.id = os.dealoptionobjectid
              JOIN dealoptions o ON o.id = oo.dealoptionid
              LEFT JOIN spaces s ON s.id = os.spaceid
              WHERE o.dealid = ANY(@dealIds) ORDER BY o.id, oo.id, os.id";

        /// <summary>
        /// Sort names the search takes (case-insensitive); any other sorts by client name.
        /// </summary>
        private static readonly Dictionary<string, string> SortColumns = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase)
        {
            { "name", "c.name" },
            { "clientName", "c.name" },
            { "industry", "il.display" },
            { "stage", "sl.name" },
            { "dealType", "tl.name" },
            { "startDate", "d.startdate" },
            { "dateCreated", "d.datecreated" },
            { "dateDead", "d.datedead" },
            { "area", "COALESCE(d.rentableareadiscrete, d.rentableareamax, d.rentableareamin)" },
            { "lastUpdate", "GREATEST(lc.timestamp, lm.createdat)" }
        };

        public DealRepository(string connectionStringName = DefaultConnectionName)
            : base("Deals", connectionStringName)
        {
        }

        /// <summary>
        /// The deal list: dead or live deals matching the filters, sorted (sortDirection 1 =
        /// descending), page pageNumber (from 1) of pageSize, with client, localized industry,
        /// last change, last comment, lead user, localized dead-stage information and option units.
        /// </summary>
        public async Task<IEnumerable<Deal>> FindByCriteria(int? brokerId, int[] stages, int[] spaceTypes, int[] industries, int? areaFrom, int? areaTo, int[] assetIds, string[] cities, int[] markets, int[] leadUsers, int[] dealTypes, string sortBy, int sortDirection, int pageNumber, int pageSize, int localeId, bool isDead)
        {
            // isDead is always set here, so dead and live deals are never mixed, and no tenant, id
            // or name filters apply. ToList keeps the page for the second query.
            var deals = (await SearchAsync(brokerId, stages, spaceTypes, industries, areaFrom, areaTo, assetIds, cities, markets, leadUsers, dealTypes,
                null, null, null, isDead, sortBy, sortDirection, pageNumber, pageSize, localeId).ConfigureAwait(false)).ToList();
            // Details are read only for this page's deals. An empty page gives empty result sets,
            // and the loop does nothing.
            var dealIds = deals.Select(d => d.Id).ToArray();
            return await RunAsync(null, async (c, t) =>
            {
                // The result sets are read in the order ListDetailsSql writes them: users,
                // dead-stage records, then unit numbers.
                using (var grid = await c.QueryMultipleAsync(ListDetailsSql, new { dealIds, localeId }, t).ConfigureAwait(false))
                {
                    var users = (await grid.ReadAsync<User>().ConfigureAwait(false)).ToDictionary(u => u.Id);
                    // ListDetailsSql sorts dead-stage records by id descending and the lookup
                    // keeps that order, so FirstOrDefault below takes the record with the highest
                    // id.
                    var deadStages = (await grid.ReadAsync<DealDeadStageInformation>().ConfigureAwait(false)).ToLookup(i => i.DealId);
                    // Each unit row maps to the tuple by position, deal id then number, and is
                    // grouped per deal in option, object and space id order.
                    var spaces = (await grid.ReadAsync<(int DealId, string Number)>().ConfigureAwait(false)).ToLookup(s => s.DealId, s => s.Number);
                    foreach (var deal in deals)
                    {
                        // Null when the deal has no lead user id or that user row did not come
                        // back.
                        deal.LeadUser = deal.LeadUserId.HasValue && users.TryGetValue(deal.LeadUserId.Value, out var user) ? user : null;
                        deal.DeadStageInformation = deadStages[deal.Id].FirstOrDefault();
                        // A deal with no option spaces gets an empty list.
                        deal.Spaces = spaces[deal.Id].ToList();
                    }

                    return (IEnumerable<Deal>)deals;
                }
            }).ConfigureAwait(false);
        }

        /// <summary>
        /// Deals by state, type, place, client and id: live deals, dead (archived) ones with
        /// onlyArchived, both with allStates. subMarketId has no column to filter on and is not used.
        /// </summary>
        public Task<IEnumerable<Deal>> FindByCriteria(int? brokerId, int[] dealStateIds, int? dealTypeId, string[] cities, int? marketId, int? subMarketId, int[] assetIds, string[] dealNames, int[] tenantIds, bool? allStates, int[] dealIds, string sortBy, int sortDirection, int pageNumber, int pageSize, int localeId, bool onlyArchived = false)
        {
            // A single market or deal type id becomes a one-element array, and null becomes no
            // filter; dealStateIds filter the stage. allStates true passes isDead null, so dead
            // and live deals both match. Otherwise onlyArchived picks dead (true) or live (false)
            // deals. For example, allStates null with the default onlyArchived returns only live
            // deals.
            return SearchAsync(brokerId, dealStateIds, null, null, null, null, assetIds, cities, marketId.HasValue ? new[] { marketId.Value } : null,
                null, dealTypeId.HasValue ? new[] { dealTypeId.Value } : null, tenantIds, dealIds, dealNames,
                allStates == true ? (bool?)null : onlyArchived, sortBy, sortDirection, pageNumber, pageSize, localeId);
        }

        /// <summary>
        /// The search behind the deal lists; pageSize 0 returns every match.
        /// </summary>
        internal Task<IEnumerable<Deal>> SearchAsync(int? brokerId, int[] stages, int[] spaceTypes, int[] industries, int? areaFrom, int? areaTo,
            int[] assetIds, string[] cities, int[] marketIds, int[] leadUsers, int[] dealTypes, int[] tenantIds, int[] dealIds, string[] names,
            bool? isDead, string sortBy, int sortDirection, int pageNumber, int pageSize, int localeId)
        {
            Logger.Debug($"DealRepository: searching deals sorted by {sortBy}");
            // Only column text from SortColumns reaches the SQL, never sortBy itself, and a null
            // or unknown name sorts by c.name. sortDirection 1 sorts descending with nulls last.
            // Any other value sorts ascending, where PostgreSQL also puts nulls last.
            var order = (SortColumns.TryGetValue(sortBy ?? string.Empty, out var column) ? column : "c.name")
                + (sortDirection == 1 ? " DESC NULLS LAST" : string.Empty);
            // Null lists become empty arrays because the SQL skips a filter when cardinality(x) =
            // 0. cardinality(NULL) is NULL, so a null list would make the condition NULL and drop
            // every row. A pageNumber below 1 counts as 1: pageSize 20 with pageNumber 3 gives
            // offset 40, and pageSize 0 gives offset 0.
            var param = new
            {
                brokerId,
                assetIds = assetIds ?? new int[0],
                cities = cities ?? new string[0],
                marketIds = marketIds ?? new int[0],
                stages = stages ?? new int[0],
                spaceTypes = spaceTypes ?? new int[0],
                industries = industries ?? new int[0],
                leadUsers = leadUsers ?? new int[0],
                dealTypes = dealTypes ?? new int[0],
                tenantIds = tenantIds ?? new int[0],
                dealIds = dealIds ?? new int[0],
                names = names ?? new string[0],
                areaFrom = (decimal?)areaFrom,
                areaTo = (decimal?)areaTo,
                isDead,
                localeId,
                dealEntity = (int)EntityType.Deal,
                pageSize,
                offset = pageSize * (Math.Max(pageNumber, 1) - 1)
            };
            // Dapper splits each row at the splitOn columns into Deal, Client, ChangeSearchItem
            // and DealCommentSearchItem. The splits must fall on c.id, on the change row's
            // correlationid and on cm.id from ItemSql. clientname and industry come before c.* and
            // so go to the Deal.
            return RunAsync(null, (c, t) => c.QueryAsync<Deal, Client, ChangeSearchItem, DealCommentSearchItem, Deal>(
                string.Format(SearchSql, order), (deal, client, change, comment) =>
                {
                    deal.Client = client;
                    deal.LastChange = change;
                    deal.LastComment = comment;
                    return deal;
                }, param, t, splitOn: "id,correlationid,id"));
        }

        public Task<IEnumerable<DealSpaceType>> GetSpaceTypesByDealIds(int[] dealIds)
        {
            // A null list becomes an empty array, so both null and empty give no rows.
            return QueryAsync<DealSpaceType>("SELECT * FROM dealspacetypes WHERE dealid = ANY(@dealIds)", new { dealIds = dealIds ?? new int[0] });
        }

        /// <summary>
        /// Live deals that have reached the viewing stage or a later one.
        /// </summary>
        public Task<IEnumerable<Deal>> GetDealsInViewingStageStats(int[] marketIds, string[] cities, int[] assetIds, int? brokerId)
        {
            // The viewing, negotiation, under-offer and executed stages, cast to the ints the SQL
            // compares.
            var stages = new[] { DealStages.Viewing, DealStages.Negotiation, DealStages.UnderOffer, DealStages.Executed }.Cast<int>().ToArray();
            // Live deals only (isDead false), ascending by start date, page 1 with pageSize 0, so
            // every match is returned.
            return SearchAsync(brokerId, stages, null, null, null, null, assetIds, cities, marketIds, null, null, null, null, null,
                false, "startDate", 0, 1, 0, 0);
        }

        /// <summary>
        /// The buildings in the given deals' options, with tenant, asked-for area and the time the
        /// deal entered viewing.
        /// </summary>
        public Task<IEnumerable<DealsViewingStatsAssetObjectItem>> GetAssetObjectsWithinDeals(int? brokerId, int[] dealIds)
        {
            // The inner joins leave out deals without option objects. DISTINCT drops repeat rows
            // when a deal names the same building in several options. A null dealIds gives no
            // rows.
            return QueryAsync<DealsViewingStatsAssetObjectItem>(
                @"SELECT DISTINCT d.id AS dealid, d.lastsetviewingstageat AS timestamp, c.name AS tenantname, c.shortname AS tenantshortname,
                         a.name AS assetname, ao.name AS assetobjectname, d.rentableareamin, d.rentableareamax, d.rentableareadiscrete
                  FROM deals d
                  JOIN clients c ON c.id = d.clientid
                  JOIN dealoptions o ON o.dealid = d.id
                  JOIN dealoptionobjects oo ON oo.dealoptionid = o.id
                  JOIN assetobjects ao ON ao.id = oo.assetobjectid
                  JOIN assets a ON a.id = ao.assetid
                  WHERE d.id = ANY(@dealIds) AND (@brokerId IS NULL OR d.brokerid = @brokerId)
                  ORDER BY d.id, a.name, ao.name",
                new { brokerId, dealIds = dealIds ?? new int[0] });
        }

        /// <summary>
        /// The users who lead at least one of the broker's deals, by name.
        /// </summary>
        public Task<IEnumerable<User>> GetDealLeadUsers(int? brokerId)
        {
            // EXISTS lists each user once, however many deals they lead. Deleted deals do not
            // count, and a null brokerId counts every broker's deals.
            return QueryAsync<User>(
                @"SELECT u.* FROM users u
                  WHERE EXISTS (SELECT 1 FROM deals d
                                WHERE d.leaduserid = u.id AND NOT d.isdeleted AND (@brokerId IS NULL OR d.brokerid = @brokerId))
                  ORDER BY u.displayname, u.id",
                new { brokerId });
        }

        /// <summary>
        /// The (not deleted) deals whose options offer the space of the asset.
        /// </summary>
        public Task<IEnumerable<int>> GetDealIdsBySpaceId(int? brokerId, int assetId, int spaceId)
        {
            // DISTINCT returns a deal once even when several of its options offer the space.
            // Because s.assetid must equal @assetId, a space id from another asset gives no rows.
            return QueryAsync<int>(
                @"SELECT DISTINCT d.id
                  FROM deals d
                  JOIN dealoptions o ON o.dealid = d.id
                  JOIN dealoptionobjects oo ON oo.dealoptionid = o.id
                  JOIN dealoptionspaces os ON os.dealoptionobjectid = oo.id
                  JOIN spaces s ON s.id = os.spaceid
                  WHERE s.id = @spaceId AND s.assetid = @assetId AND NOT d.isdeleted
                    AND (@brokerId IS NULL OR d.brokerid = @brokerId)",
                new { brokerId, assetId, spaceId });
        }
    }
}
