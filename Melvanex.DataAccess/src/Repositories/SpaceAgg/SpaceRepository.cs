using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Dapper;
using Melvanex.DataAccess.Base;
using Melvanex.Domain.Aggregates.SpaceAgg;

namespace Melvanex.DataAccess.Repositories.SpaceAgg
{
    /// <summary>
    /// Spaces (units), table "spaces"; a null broker id means any broker.
    /// </summary>
    public class SpaceRepository : Repository<Space>, ISpaceRepository
    {
        public SpaceRepository(string connectionStringName = DefaultConnectionName)
            : base("Spaces", connectionStringName)
        {
        }

        /// <summary>
        /// True when the broker's space has no contract under an unarchived master contract
        /// (other than the excluded one) whose term overlaps startsAt..endsAt (open-ended when null).
        /// </summary>
        public async Task<bool> IsSpaceVacant(int spaceId, DateTime startsAt, DateTime? endsAt, int? excludeMasterContractId, int? brokerId)
        {
            return await QueryFirstOrDefaultAsync<int>(
                @"SELECT COUNT(*)::int FROM spaces s
                  WHERE s.id = @spaceId AND (@brokerId IS NULL OR s.brokerid = @brokerId)
                    AND NOT EXISTS (
                        SELECT 1 FROM contracts c
                        JOIN mastercontracts m ON m.id = c.mastercontractid
                        WHERE c.spaceid = s.id AND NOT m.isarchived
                          AND (@excludeMasterContractId IS NULL OR m.id <> @excludeMasterContractId)
                          AND (@endsAt::timestamp IS NULL OR m.startsat <= @endsAt)
                          AND (m.endsat IS NULL OR m.endsat >= @startsAt))",
                new { spaceId, startsAt, endsAt, excludeMasterContractId, brokerId }).ConfigureAwait(false) > 0;
        }

        /// <summary>
        /// The available, unarchived spaces of the building, of the given types (any when none).
        /// </summary>
        public Task<IEnumerable<Space>> GetAvailableSpaces(int? brokerId, int assetId, int assetObjectId, int[] spaceTypes)
        {
            return QueryAsync<Space>(
                @"SELECT s.* FROM spaces s
                  WHERE s.assetid = @assetId AND s.assetobjectid = @assetObjectId AND s.isavailable AND NOT s.isarchived
                    AND (@brokerId IS NULL OR s.brokerid = @brokerId)
                    AND (@noTypes OR s.type = ANY(@spaceTypes))
                  ORDER BY s.numericnumber, s.textnumber, s.id",
                new { brokerId, assetId, assetObjectId, noTypes = SpaceSql.Any(spaceTypes) == null, spaceTypes = spaceTypes ?? new int[0] });
        }

        /// <summary>
        /// Figures over the matching spaces: area (all, vacant, available, leased now), average
        /// asking rent, numbers of assets and spaces, average days the vacant ones have stood
        /// empty (since the last lease ended, else since InitialVacantSince) and average days
        /// until the available ones become free.
        /// </summary>
        public Task<SpaceStatistic> GetSpaceStatsAsync(int[] assetIds, int? brokerId, int availability, int? status, int? areaFrom, int? areaTo, decimal? askFrom, decimal? askTo,
            decimal? inPlaceFrom, decimal? inPlaceTo, DateTime? contractExpFrom, DateTime? contractExpTo, int? floorFrom, int? floorTo, int[] towers, int[] officeTypes,
            string[] cities, int[] markets, int localeId)
        {
            var parameters = new DynamicParameters();
            var where = SpaceSql.Where(parameters, assetIds, brokerId, availability, status, areaFrom, areaTo, askFrom, askTo, inPlaceFrom, inPlaceTo,
                contractExpFrom, contractExpTo, floorFrom, floorTo, towers, officeTypes, cities, markets);
            return QueryFirstOrDefaultAsync<SpaceStatistic>(
                @"SELECT COALESCE(SUM(s.rentablearea), 0) AS TotalRentableArea,
                         COALESCE(SUM(s.rentablearea), 0) - " + SpaceSql.OccupiedArea + @" AS Vacancy,
                         COALESCE(SUM(CASE WHEN s.isavailable THEN s.rentablearea END), 0) AS Availability,
                         " + SpaceSql.OccupiedArea + @" AS Occupancy,
                         COALESCE(AVG(COALESCE(s.minaskingprice, s.maxaskingprice)), 0) AS AskingRent,
                         COUNT(DISTINCT s.assetid)::int AS AssetNumber,
                         COUNT(*)::int AS SpaceNumber,
                         ROUND(AVG(CASE WHEN cc.startsat IS NULL OR cc.startsat > CURRENT_DATE
                                   THEN CURRENT_DATE - COALESCE(le.endsat, s.initialvacantsince)::date END))::int AS DaysVacancy,
                         ROUND(AVG(CASE WHEN s.isavailable AND s.availabilitydate > CURRENT_DATE
                                   THEN s.availabilitydate::date - CURRENT_DATE END))::int AS DaysAvailable"
                + SpaceSql.From +
                @" LEFT JOIN LATERAL (
                       SELECT MAX(m.endsat) AS endsat FROM contracts c JOIN mastercontracts m ON m.id = c.mastercontractid
                       WHERE c.spaceid = s.id AND NOT m.isarchived AND m.endsat < CURRENT_DATE) le ON true"
                + where,
                parameters);
        }
    }
}
