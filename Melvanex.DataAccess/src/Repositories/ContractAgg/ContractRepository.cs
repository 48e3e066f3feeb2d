/*
 * Reads leased-space contracts and runs the searches and statistics over master contracts in
 * PostgreSQL through Dapper. Each contract row belongs to a master contract, which holds the
 * tenant and the lease dates. The Source override gives the base repository contracts that carry
 * those master values, while the raw SQL here joins mastercontracts itself. TotalsSql is formatted
 * into two queries so that their area and rent sums agree, and the search and statistics methods
 * share ContractSearchFilter's FROM/WHERE text and its parameter builder. Multi-table rows are
 * mapped by Dapper into object graphs or regrouped in memory.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Dapper;
using Melvanex.DataAccess.Base;
using Melvanex.Domain.Aggregates.AssetAgg;
using Melvanex.Domain.Aggregates.AssetObjectAgg;
using Melvanex.Domain.Aggregates.ClientAgg;
using Melvanex.Domain.Aggregates.ContractAgg;
using Melvanex.Domain.Aggregates.FloorAgg;
using Melvanex.Domain.Aggregates.IndustryStatsAgg;
using Melvanex.Domain.Aggregates.MasterContractAgg;
using Melvanex.Domain.Aggregates.SpaceAgg;
using Melvanex.Domain.Specifications;
using Melvanex.Infrastructure.Logging.Base;

namespace Melvanex.DataAccess.Repositories.ContractAgg
{
    /// <summary>
    /// Contracts (one leased space of a master contract), table "contracts", and the searches over
    /// master contracts. The in-place rent of a space is its monthly rent per square meter.
    /// </summary>
    public class ContractRepository : Repository<Contract>, IContractRepository
    {
        private static readonly ILogger Logger = LoggerFactory.CreateLog();

        /// <summary>
        /// Totals over the contracts c of a master contract; {0} names the total monthly rent.
        /// </summary>
        private const string TotalsSql =
            @"COALESCE(SUM(c.rentablearea), 0) AS TotalArea,
              COALESCE(SUM(c.spacemonthlyrentcostpermeter * c.rentablearea + c.garagemonthlyrentcost + c.additionalcosts + c.othercosts), 0) AS {0},
              COALESCE(SUM(c.spacemonthlyrentcostpermeter * c.rentablearea), 0) AS NetRentCost,
              COALESCE(SUM(c.spacemonthlyrentcostpermeter * c.rentablearea) / NULLIF(SUM(c.rentablearea), 0), 0) AS AverageMeterCost";

        /// <summary>
        /// Binds to the Contracts table on the named connection, or on DefaultConnectionName when
        /// no name is given.
        /// </summary>
        public ContractRepository(string connectionStringName = DefaultConnectionName)
            : base("Contracts", connectionStringName)
        {
        }

        /// <summary>
        /// A contract's tenant and lease dates are its master contract's (creation leaves the
        /// contract's own columns unset, date updates change only the master contract).
        /// </summary>
        protected override string Source =>
            @"(SELECT c.id, c.mastercontractid, c.brokerid, m.clientid, c.spaceid, c.spacetypeid, c.contractnumber, m.startsat, m.endsat,
                 c.rentablearea, c.spacemonthlyrentcost, c.spacemonthlyrentcostpermeter, c.garagemonthlyrentcost, c.garagemonthlyrentcostpergarage,
                 c.additionalcosts, c.othercosts, c.vatcosts, c.renewalenddate, c.renewaltill, c.renewalvalue
               FROM contracts c JOIN mastercontracts m ON m.id = c.mastercontractid) AS contracts";

        /// <summary>
        /// The master contract (contractId is a master contract id) with its totals and its
        /// renewal strategy named in the locale, or null.
        /// </summary>
        public async Task<ContractExt> GetFullContractById(int contractId, int localeId)
        {
            // TotalsSql, formatted with the name InPlaceRent, runs in a lateral subquery. An
            // aggregate without GROUP BY yields one row even for a master contract with no
            // contracts, so such a master still comes back with zeros. Each contract's total rent
            // is per-meter rent times area, plus garage, additional and other costs, with vatcosts
            // left out; a null in any of these makes that contract's term null, and SUM skips it.
            // NULLIF keeps the average at 0 when the area is 0. Example: 100 m² at 20 and 50 m² at
            // 26 give net rent 3300 and an average of 22.
            var sql = $@"SELECT m.id, m.brokerid, m.clientid, COALESCE(cl.industryid, 0) AS IndustryId, m.contractnumber,
                           m.startsat AS LeaseStartDate, m.endsat AS LeaseEndDate, m.isarchived, t.*, r.*
                         FROM mastercontracts m
                         JOIN clients cl ON cl.id = m.clientid
                         CROSS JOIN LATERAL (SELECT {string.Format(TotalsSql, "InPlaceRent")} FROM contracts c WHERE c.mastercontractid = m.id) t
                         LEFT JOIN renewalstrategylocales r ON r.id = m.renewalstrategyid AND r.localeid = @localeId
                         WHERE m.id = @contractId";
            // Columns up to r.* fill ContractExt, including the t.* totals; splitOn "id" marks
            // where RenewalStrategyLocale's columns begin, at r's id. When no locale row matches,
            // the LEFT JOIN gives nulls and the strategy is null.
            var rows = await RunAsync(null, (c, t) => c.QueryAsync<ContractExt, RenewalStrategyLocale, ContractExt>(sql, (contract, strategy) =>
            {
                contract.RenewalStrategy = strategy;
                return contract;
            }, new { contractId, localeId }, t, splitOn: "id")).ConfigureAwait(false);
            // Null when no master contract has this id or when its client row is missing from the
            // inner join.
            return rows.FirstOrDefault();
        }

        /// <summary>
        /// The leased spaces of the given master contracts, one per contract, each with its
        /// contract (and master contract and client), building, asset and floor.
        /// </summary>
        public Task<IEnumerable<FullSpace>> FindSpacesWithinContractByCriteriaAsync(int[] assetIds, int? brokerId, decimal? inPlacePriceFrom, decimal? inPlacePriceTo, int[] towers, int[] officeTypes, int[] industries, int[] contractIds)
        {
            // Scalar filters go in through the anonymous object, and each list goes through
            // AddList. The SQL tests a @no<name> flag for every list, and nothing else here adds
            // those flags, so AddList must supply them. When a list's flag is set, that list's
            // filter is skipped.
            var parameters = new DynamicParameters(new { brokerId, inPlacePriceFrom, inPlacePriceTo })
                .AddList("assetIds", assetIds).AddList("towers", towers).AddList("officeTypes", officeTypes)
                .AddList("industries", industries).AddList("contractIds", contractIds);
            // Returns one row per contract, so a space leased under two selected master contracts
            // comes back twice. Price bounds apply to the per-meter monthly rent, and office types
            // apply to the contract's space type, not the space's own type.
            const string sql =
                @"SELECT s.*, cl.name AS TenantName, c.*, m.*, cl.*, o.*, a.*, f.*
                  FROM contracts c
                  JOIN mastercontracts m ON m.id = c.mastercontractid
                  JOIN clients cl ON cl.id = m.clientid
                  JOIN spaces s ON s.id = c.spaceid
                  LEFT JOIN assetobjects o ON o.id = s.assetobjectid
                  LEFT JOIN assets a ON a.id = s.assetid
                  LEFT JOIN floors f ON f.id = s.floorid
                  WHERE (@brokerId IS NULL OR m.brokerid = @brokerId)
                    AND (@nocontractIds OR m.id = ANY(@contractIds))
                    AND (@noassetIds OR s.assetid = ANY(@assetIds))
                    AND (@inPlacePriceFrom IS NULL OR c.spacemonthlyrentcostpermeter >= @inPlacePriceFrom)
                    AND (@inPlacePriceTo IS NULL OR c.spacemonthlyrentcostpermeter <= @inPlacePriceTo)
                    AND (@notowers OR s.assetobjectid = ANY(@towers))
                    AND (@noofficeTypes OR c.spacetypeid = ANY(@officeTypes))
                    AND (@noindustries OR cl.industryid = ANY(@industries))
                  ORDER BY m.id, o.name, f.""order"", s.numericnumber, s.textnumber";
            // With no splitOn given, Dapper starts each type at an Id column, and because cl.name
            // AS TenantName sits before c.*, it lands on FullSpace. Asset, object and floor come
            // from LEFT JOINs and may be null, so Location and the object's Asset are set only
            // through null-safe steps.
            return RunAsync(null, (c, t) => c.QueryAsync<FullSpace, Contract, MasterContract, Client, AssetObject, Asset, Floor, FullSpace>(sql, (space, contract, master, client, assetObject, asset, floor) =>
            {
                master.Client = client;
                contract.MasterContract = master;
                space.Contract = contract;
                space.Asset = asset;
                space.Location = asset?.Location;
                space.Floor = floor;
                if (assetObject != null)
                {
                    assetObject.Asset = asset;
                }

                space.AssetObject = assetObject;
                return space;
            }, parameters, t));
        }

        /// <summary>
        /// A page of the master contracts that have a leased space matching the filters, with
        /// totals over those spaces; sortBy names a MasterContractSearchResult property.
        /// </summary>
        public Task<IEnumerable<MasterContractSearchResult>> FindByCriteriaAsync(int[] assetIds, int? brokerId, int status, decimal? priceFrom, decimal? priceTo, DateTime? expiresFrom, DateTime? expiresTo, DateTime? startsFrom, DateTime? startsTo, string name, int[] towers, int[] officeTypes, int[] industries, string[] cities, int[] markets, string sortBy, int sortDirection, int pageNumber = 0, int pageSize = 0)
        {
            Logger.Debug($"ContractRepository: searching master contracts with status {status}");
            // The parameters are built once and then handed to OrderAndPage along with the sort
            // and page before the query runs.
            var parameters = ContractSearchFilter.Parameters(assetIds, brokerId, status, priceFrom, priceTo, expiresFrom, expiresTo, startsFrom, startsTo, name, towers, officeTypes, industries, cities, markets);
            // The grouped query is wrapped as r so that the appended ordering and paging act on
            // finished rows and can name result columns such as TotalRentCost. Totals cover only
            // the master's contracts that passed the filter. When the matched spaces lie in
            // several assets, MIN(s.assetid) reports the lowest asset id. pageNumber and pageSize
            // default to 0.
            var sql = $@"SELECT * FROM (
                           SELECT m.id, m.brokerid, MIN(s.assetid) AS AssetId, COALESCE(cl.industryid, 0) AS IndustryId, m.contractnumber,
                                  cl.name AS TenantName, m.startsat AS StartDate, m.endsat AS EndDate, {string.Format(TotalsSql, "TotalRentCost")}
                           {ContractSearchFilter.FromWhere}
                           GROUP BY m.id, cl.id) r"
                + SearchSql.OrderAndPage<MasterContractSearchResult>(sortBy, sortDirection, pageNumber, pageSize, "EndDate", parameters);
            return QueryAsync<MasterContractSearchResult>(sql, parameters);
        }

        /// <summary>
        /// Leased area of the spaces the search finds, in total and for master contracts ending
        /// within one, three, six and twelve months from now; the count of master contracts.
        /// </summary>
        public Task<ContractStats> GetContractStatsByCriteriaAsync(int[] assetIds, int? brokerId, int status, decimal? priceFrom, decimal? priceTo, DateTime? expiresFrom, DateTime? expiresTo, DateTime? startsFrom, DateTime? startsTo, string name, int[] towers, int[] officeTypes, int[] industries)
        {
            // @now must come from ContractSearchFilter.Parameters, since nothing here adds it. The
            // windows all start now and are cumulative: a master ending in two months with 120 m²
            // adds 120 to the three-, six- and twelve-month totals but not to the one-month total.
            // COUNT DISTINCT counts each master once however many spaces it leases. Cities and
            // markets are passed as null, where FindByCriteriaAsync passes the caller's values.
            return QueryFirstOrDefaultAsync<ContractStats>(
                @"SELECT COALESCE(SUM(c.rentablearea), 0) AS TotalAreaActiveContract,
                         COALESCE(SUM(c.rentablearea) FILTER (WHERE m.endsat >= @now AND m.endsat <= @now + interval '1 month'), 0) AS TotalAreaExpiresInOneMonth,
                         COALESCE(SUM(c.rentablearea) FILTER (WHERE m.endsat >= @now AND m.endsat <= @now + interval '3 months'), 0) AS TotalAreaExpiresInThreeMonth,
                         COALESCE(SUM(c.rentablearea) FILTER (WHERE m.endsat >= @now AND m.endsat <= @now + interval '6 months'), 0) AS TotalAreaExpiresInSixMonth,
                         COALESCE(SUM(c.rentablearea) FILTER (WHERE m.endsat >= @now AND m.endsat <= @now + interval '1 year'), 0) AS TotalAreaExpiresInOneYear,
                         COUNT(DISTINCT m.id)::int AS TotalItemsCount"
                + ContractSearchFilter.FromWhere,
                ContractSearchFilter.Parameters(assetIds, brokerId, status, priceFrom, priceTo, expiresFrom, expiresTo, startsFrom, startsTo, name, towers, officeTypes, industries, null, null));
        }

        public Task<int> GetAssetIdByContractIdAsync(int contractId)
        {
            // Here contractId is a contracts row id, not a master contract id as in
            // GetFullContractById. Dapper returns 0 when no row matches.
            return QueryFirstOrDefaultAsync<int>("SELECT s.assetid FROM contracts c JOIN spaces s ON s.id = c.spaceid WHERE c.id = @contractId", new { contractId });
        }

        /// <summary>
        /// Area and monthly rent of the contracts in place today by industry of the tenant (the
        /// industry named in the locale), with the tenants of each, the largest first.
        /// </summary>
        public async Task<IEnumerable<IndustryStats>> GetIndustryStats(int? brokerId, int localeId, int[] assetIds, string[] cities, int[] markets)
        {
            // now is the local time from DateTime.Now. Cities are matched against the City key of
            // the asset's location json.
            var parameters = new DynamicParameters(new { brokerId, localeId, now = DateTime.Now })
                .AddList("assetIds", assetIds).AddList("cities", cities).AddList("markets", markets);
            // Rows come per tenant and industry name, so a tenant leasing in several assets gives
            // one row. A master with no end date counts as still in place. Rent here is only
            // per-meter rent times area, without garage or other costs.
            const string sql =
                @"SELECT cl.industryid AS IndustryId, cl.name AS TenantName, cl.shortname AS TenantShortName,
                         SUM(c.rentablearea) AS RentableArea, SUM(c.spacemonthlyrentcostpermeter * c.rentablearea) AS RentableCost,
                         i.display AS IndustryType
                  FROM mastercontracts m
                  JOIN contracts c ON c.mastercontractid = m.id
                  JOIN spaces s ON s.id = c.spaceid
                  JOIN assets a ON a.id = s.assetid
                  JOIN clients cl ON cl.id = m.clientid
                  LEFT JOIN industrylocales i ON i.id = cl.industryid AND i.localeid = @localeId
                  WHERE NOT m.isarchived AND m.startsat <= @now AND (m.endsat IS NULL OR m.endsat >= @now)
                    AND (@brokerId IS NULL OR m.brokerid = @brokerId)
                    AND (@noassetIds OR a.id = ANY(@assetIds))
                    AND (@nocities OR a.location->>'City' = ANY(@cities))
                    AND (@nomarkets OR a.marketid = ANY(@markets))
                  GROUP BY cl.id, i.display
                  ORDER BY RentableArea DESC";
            // splitOn IndustryType puts the last column, the industry name, into the tuple's
            // string and the rest of the row into IndustryStatsTenant.
            var tenants = await RunAsync(null, (c, t) => c.QueryAsync<IndustryStatsTenant, string, Tuple<IndustryStatsTenant, string>>(
                sql, Tuple.Create, parameters, t, splitOn: "IndustryType")).ConfigureAwait(false);
            // Tenants are regrouped by industry in memory. The name comes from the first row, area
            // and rent are summed, and tenants keep the SQL order, largest area first. For
            // example, tenants of industry 4 with 300 and 200 m² give one entry of 500 m² that
            // lists them in that order.
            return tenants.GroupBy(r => r.Item1.IndustryId).Select(g => new IndustryStats
            {
                IndustryId = g.Key,
                IndustryType = g.First().Item2,
                RentableArea = g.Sum(r => r.Item1.RentableArea),
                RentableCost = g.Sum(r => r.Item1.RentableCost),
                Tenants = g.Select(r => r.Item1).ToList()
            }).OrderByDescending(i => i.RentableArea).ToList();
        }

        public Task<IEnumerable<Contract>> GetContractsByAssetId(int assetId)
        {
            // Reads the contracts table directly rather than the Source subquery, so tenant and
            // lease dates are the contract's own columns, not its master's.
            return QueryAsync<Contract>("SELECT c.* FROM contracts c JOIN spaces s ON s.id = c.spaceid WHERE s.assetid = @assetId", new { assetId });
        }

        /// <summary>
        /// The contracts under the client's master contracts.
        /// </summary>
        public Task<IEnumerable<Contract>> GetContractsByClientId(int clientId)
        {
            // Also reads c.* directly. The client is matched through the master contract, and
            // archived masters are not excluded.
            return QueryAsync<Contract>("SELECT c.* FROM contracts c JOIN mastercontracts m ON m.id = c.mastercontractid WHERE m.clientid = @clientId", new { clientId });
        }

        public Task<IEnumerable<Contract>> GetContractsBySpaceId(int spaceId)
        {
            // Unlike the two methods above, this one uses the base class's specification query
            // rather than its own SQL.
            return FindAsync(ContractSpecifications.BySpaceId(spaceId));
        }
    }
}
