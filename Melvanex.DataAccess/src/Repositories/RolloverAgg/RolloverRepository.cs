/*
 * Reports leased spaces whose unarchived master contracts end today or later, grouped by expiry
 * year. Get and GetDetails both append the FromWhere clause and bind values from Parameters, so
 * the yearly totals and the detail rows always cover the same set of spaces.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Dapper;
using Melvanex.DataAccess.Base;
using Melvanex.Domain.Aggregates.RolloverAgg;

namespace Melvanex.DataAccess.Repositories.RolloverAgg
{
    /// <summary>
    /// Leased spaces of unarchived master contracts (in place or incoming) that end today or
    /// later, grouped by the year they expire in (the label, e.g. "2027").
    /// </summary>
    public class RolloverRepository : RepositoryBase, IRolloverRepository
    {
        /// <summary>
        /// Rows are per contract, so a master contract with several spaces yields several rows. A
        /// null endsat fails the &gt;= test, so open-ended master contracts never appear. Each list
        /// filter is skipped while its no-prefixed flag is true.
        /// </summary>
        private const string FromWhere =
            @" FROM mastercontracts m
               JOIN contracts c ON c.mastercontractid = m.id
               JOIN clients cl ON cl.id = m.clientid
               JOIN spaces s ON s.id = c.spaceid
               JOIN assets a ON a.id = s.assetid
               WHERE NOT m.isarchived AND m.endsat >= @today
                 AND (@brokerId IS NULL OR m.brokerid = @brokerId)
                 AND (@noassetIds OR a.id = ANY(@assetIds))
                 AND (@nocities OR a.location->>'City' = ANY(@cities))
                 AND (@nomarketIds OR a.marketid = ANY(@marketIds))";

        public RolloverRepository(string connectionStringName = DefaultConnectionName)
            : base(connectionStringName)
        {
        }

        /// <summary>
        /// Per year: the area expiring and the number of master contracts expiring.
        /// </summary>
        public Task<IEnumerable<RolloverItem>> Get(int[] assetIds, string[] cities, int[] marketIds, int? brokerId)
        {
            // Sums the area of every contract but counts each master contract once. For example,
            // one master contract whose two spaces of 100 and 50 m² end in 2027 gives Data 150 and
            // TotalContractsCount 1. The four-digit year labels sort in time order.
            return QueryAsync<RolloverItem>(
                "SELECT to_char(m.endsat, 'YYYY') AS Label, SUM(c.rentablearea) AS Data, COUNT(DISTINCT m.id)::int AS TotalContractsCount"
                + FromWhere + " GROUP BY Label ORDER BY Label",
                Parameters(assetIds, cities, marketIds, brokerId));
        }

        /// <summary>
        /// Every expiring space with its tenant, asset, building, floor and unit number.
        /// </summary>
        public Task<IEnumerable<RolloverItemDetails>> GetDetails(int[] assetIds, string[] cities, int[] marketIds, int? brokerId)
        {
            // Rows are ordered by end date; the contract id breaks ties so the order stays stable.
            return QueryAsync<RolloverItemDetails>(
                @"SELECT to_char(m.endsat, 'YYYY') AS Label, m.endsat AS ExpirationDate, cl.name AS TenantName, a.name AS AssetName,
                         (SELECT o.name FROM assetobjects o WHERE o.id = s.assetobjectid) AS TowerName,
                         (SELECT f.number FROM floors f WHERE f.id = s.floorid) AS FloorNumber,
                         COALESCE(s.numericnumber::text, s.textnumber) AS UnitNumber, c.rentablearea"
                + FromWhere + " ORDER BY m.endsat, c.id",
                Parameters(assetIds, cities, marketIds, brokerId));
        }

        private static DynamicParameters Parameters(int[] assetIds, string[] cities, int[] marketIds, int? brokerId)
        {
            // today is the application's local date from DateTime.Today, not the database's
            // CURRENT_DATE.
            return new DynamicParameters(new { brokerId, today = DateTime.Today })
                .AddList("assetIds", assetIds).AddList("cities", cities).AddList("marketIds", marketIds);
        }
    }
}
