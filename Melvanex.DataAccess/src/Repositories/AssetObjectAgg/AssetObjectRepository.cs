/*
 * Reads asset objects (buildings under assets) from PostgreSQL through Dapper.
 * FindAllByMarketAndTypeIds builds its WHERE clause from optional filters, reads one row per
 * matching space and folds those rows into buildings that carry their units. The other two methods
 * are single queries filtered by an optional broker id.
 */
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Dapper;
using Melvanex.DataAccess.Base;
using Melvanex.DataAccess.Repositories.SpaceAgg;
using Melvanex.Domain.Aggregates.AssetAgg;
using Melvanex.Domain.Aggregates.AssetObjectAgg;

namespace Melvanex.DataAccess.Repositories.AssetObjectAgg
{
    /// <summary>
    /// Asset objects (towers, buildings), table "assetobjects"; a null broker id means any broker.
    /// </summary>
    public class AssetObjectRepository : Repository<AssetObject>, IAssetObjectRepository
    {
        /// <summary>
        /// Binds the repository to the AssetObjects table on the named connection, or on
        /// DefaultConnectionName when no name is given.
        /// </summary>
        public AssetObjectRepository(string connectionStringName = DefaultConnectionName)
            : base("AssetObjects", connectionStringName)
        {
        }

        /// <summary>
        /// The buildings of unarchived assets in the markets with the unarchived spaces in them
        /// that fit the space types, area and availability (2 not available, 3 available, else
        /// all); empty lists filter nothing.
        /// </summary>
        public async Task<IEnumerable<AssetObjectDeal>> FindAllByMarketAndTypeIds(int? brokerId, IList<int> marketIds, IList<int> unitTypes, decimal? areaFrom, decimal? areaTo, int availability)
        {
            // Conditions collect as SQL fragments that are joined with AND below, and their values
            // go into one DynamicParameters. The two fixed conditions keep archived spaces and
            // state-3 assets out whatever the caller passes. The ?. calls turn null lists into
            // null rather than throwing.
            var parameters = new DynamicParameters();
            var conditions = new List<string> { "NOT s.isarchived", "a.state <> 3" };
            SpaceSql.Add(conditions, parameters, "s.brokerid = @brokerId", "brokerId", brokerId);
            SpaceSql.Add(conditions, parameters, "a.marketid = ANY(@marketIds)", "marketIds", SpaceSql.Any(marketIds?.ToArray()));
            SpaceSql.Add(conditions, parameters, "s.type = ANY(@unitTypes)", "unitTypes", SpaceSql.Any(unitTypes?.ToArray()));
            SpaceSql.Add(conditions, parameters, "s.rentablearea >= @areaFrom", "areaFrom", areaFrom);
            SpaceSql.Add(conditions, parameters, "s.rentablearea <= @areaTo", "areaTo", areaTo);
            // Availability 2 keeps only spaces that are not available, and 3 keeps only available
            // ones. Any other value adds no condition, so both kinds come back.
            if (availability == 2 || availability == 3)
            {
                conditions.Add(availability == 2 ? "NOT s.isavailable" : "s.isavailable");
            }

            // Columns before SpaceId fill the building and those from SpaceId on fill the unit,
            // returned as a tuple. A building without its own location takes the asset's, and a
            // space without an availability date reads as today. The ORDER BY fixes the order that
            // the grouping below keeps.
            var rows = await RunAsync(null, (c, t) => c.QueryAsync<AssetObjectDeal, AssetObjectDealUnit, (AssetObjectDeal Building, AssetObjectDealUnit Unit)>(
                @"SELECT a.id AS AssetId, ao.id AS AssetObjectId, a.name AS AssetName, ao.name AS AssetObjectName, mk.name AS AssetMarketName,
                         COALESCE(ao.location, a.location) AS Location,
                         s.id AS SpaceId, s.numericnumber AS UnitNumber, s.textnumber AS TextNumber, f.number AS Floor, s.rentablearea AS RentableArea,
                         COALESCE(s.availabilitydate, CURRENT_DATE) AS Availabilty
                  FROM spaces s
                  JOIN assetobjects ao ON ao.id = s.assetobjectid
                  JOIN assets a ON a.id = s.assetid
                  LEFT JOIN floors f ON f.id = s.floorid
                  LEFT JOIN markets mk ON mk.id = a.marketid
                  WHERE " + string.Join(" AND ", conditions) + @"
                  ORDER BY a.name, ao.name, ao.id, f.""order"", s.numericnumber, s.textnumber, s.id",
                (building, unit) => (building, unit), parameters, t, splitOn: "SpaceId")).ConfigureAwait(false);
            // GroupBy keeps keys in first-seen order and rows in source order, so buildings stay
            // sorted by name and units by floor and number. The first row's building object gets
            // every unit, and the copies from later rows are dropped. For example, three rows of
            // building 7 and one row of building 9 give two buildings, with three units and one
            // unit.
            return rows.GroupBy(r => r.Building.AssetObjectId).Select(g =>
            {
                var building = g.First().Building;
                building.Units = g.Select(r => r.Unit).ToList();
                return building;
            }).ToList();
        }

        /// <summary>
        /// The objects of the broker's unarchived assets, each with its asset.
        /// </summary>
        public Task<IEnumerable<AssetObject>> FindAllByBrokerId(int? brokerId)
        {
            // Each row holds the object's columns and then the asset's, and the asset is attached
            // to its object. The broker filter reads the object's broker id, not the asset's.
            return RunAsync(null, (c, t) => c.QueryAsync<AssetObject, Asset, AssetObject>(
                @"SELECT ao.*, a.*
                  FROM assetobjects ao
                  JOIN assets a ON a.id = ao.assetid
                  WHERE a.state <> 3 AND (@brokerId IS NULL OR ao.brokerid = @brokerId)
                  ORDER BY a.name, ao.name, ao.id",
                (assetObject, asset) =>
                {
                    assetObject.Asset = asset;
                    return assetObject;
                },
                new { brokerId }, t));
        }

        /// <summary>
        /// The ids of the objects that have an available unarchived space.
        /// </summary>
        public Task<IEnumerable<int>> FindAvailableIdsByBrokerId(int? brokerId)
        {
            // DISTINCT gives each object id once however many available spaces it has. Unlike the
            // two methods above, this one does not check the asset's state.
            return QueryAsync<int>(
                @"SELECT DISTINCT s.assetobjectid
                  FROM spaces s
                  WHERE s.isavailable AND NOT s.isarchived AND (@brokerId IS NULL OR s.brokerid = @brokerId)",
                new { brokerId });
        }
    }
}
