using System;
using System.Collections.Generic;
using Dapper;

namespace Melvanex.DataAccess.Repositories.SpaceAgg
{
    /// <summary>
    /// SQL shared by the space, asset and stacking plan repositories. Spaces are "s", their asset
    /// "a", floor "f"; "cc" is the space's current lease: the earliest contract of an unarchived
    /// master contract that has not ended (running now, or else the next one to start).
    /// </summary>
    internal static class SpaceSql
    {
        public const string CurrentContractJoin =
            @" LEFT JOIN LATERAL (
                SELECT c.id, c.spacemonthlyrentcostpermeter AS inplacerent, m.startsat, m.endsat, m.clientid
                FROM contracts c
                JOIN mastercontracts m ON m.id = c.mastercontractid
                WHERE c.spaceid = s.id AND NOT m.isarchived AND (m.endsat IS NULL OR m.endsat >= CURRENT_DATE)
                ORDER BY m.startsat, c.id
                LIMIT 1) cc ON true ";

        /// <summary>
        /// Spaces with the current lease, asset and floor, for the criteria below.
        /// </summary>
        public const string From =
            " FROM spaces s JOIN assets a ON a.id = s.assetid LEFT JOIN floors f ON f.id = s.floorid" + CurrentContractJoin;

        /// <summary>
        /// Area of spaces leased now.
        /// </summary>
        public const string OccupiedArea = "COALESCE(SUM(CASE WHEN cc.startsat <= CURRENT_DATE THEN s.rentablearea END), 0)";

        /// <summary>
        /// " WHERE ..." over unarchived spaces of unarchived assets for a space search; every
        /// filter given narrows it (a null broker id means any broker). availability: 2 not
        /// available, 3 available, else all; status: 1 vacant, 2 occupied, 3 reserved.
        /// </summary>
        public static string Where(DynamicParameters p, int[] assetIds, int? brokerId, int availability, int? status, int? areaFrom, int? areaTo,
            decimal? askFrom, decimal? askTo, decimal? inPlaceFrom, decimal? inPlaceTo, DateTime? contractExpFrom, DateTime? contractExpTo,
            int? floorFrom, int? floorTo, int[] towers, int[] officeTypes, string[] cities, int[] markets)
        {
            var w = new List<string> { "NOT s.isarchived", "a.state <> 3" };
            Add(w, p, "s.assetid = ANY(@assetIds)", "assetIds", Any(assetIds));
            Add(w, p, "s.brokerid = @brokerId", "brokerId", brokerId);
            if (availability == 2 || availability == 3)
            {
                w.Add(availability == 2 ? "NOT s.isavailable" : "s.isavailable");
            }

            if (status >= 1 && status <= 3)
            {
                w.Add(status == 1 ? "cc.id IS NULL" : status == 2 ? "cc.startsat <= CURRENT_DATE" : "cc.startsat > CURRENT_DATE");
            }

            Add(w, p, "s.rentablearea >= @areaFrom", "areaFrom", areaFrom);
            Add(w, p, "s.rentablearea <= @areaTo", "areaTo", areaTo);
            Add(w, p, "COALESCE(s.maxaskingprice, s.minaskingprice) >= @askFrom", "askFrom", askFrom);
            Add(w, p, "COALESCE(s.minaskingprice, s.maxaskingprice) <= @askTo", "askTo", askTo);
            Add(w, p, "cc.inplacerent >= @inPlaceFrom", "inPlaceFrom", inPlaceFrom);
            Add(w, p, "cc.inplacerent <= @inPlaceTo", "inPlaceTo", inPlaceTo);
            Add(w, p, "cc.endsat >= @contractExpFrom", "contractExpFrom", contractExpFrom);
            Add(w, p, "cc.endsat <= @contractExpTo", "contractExpTo", contractExpTo);
            Add(w, p, "f.\"order\" >= @floorFrom", "floorFrom", floorFrom);
            Add(w, p, "f.\"order\" <= @floorTo", "floorTo", floorTo);
            Add(w, p, "s.assetobjectid = ANY(@towers)", "towers", Any(towers));
            Add(w, p, "s.type = ANY(@officeTypes)", "officeTypes", Any(officeTypes));
            Add(w, p, "a.location->>'City' = ANY(@cities)", "cities", Any(cities));
            Add(w, p, "a.marketid = ANY(@markets)", "markets", Any(markets));
            return " WHERE " + string.Join(" AND ", w);
        }

        /// <summary>
        /// Adds the condition and its parameter when the value is given.
        /// </summary>
        public static void Add(List<string> conditions, DynamicParameters parameters, string condition, string name, object value)
        {
            if (value == null)
            {
                return;
            }

            conditions.Add(condition);
            parameters.Add(name, value);
        }

        /// <summary>
        /// The array, or null when it is null or empty (no filter).
        /// </summary>
        public static T[] Any<T>(T[] values)
        {
            return values == null || values.Length == 0 ? null : values;
        }

        /// <summary>
        /// " ORDER BY ... LIMIT/OFFSET": the column named by sortBy (the default when unknown),
        /// descending when sortDirection is 1, then the key; a page (1-based) when pageSize is above 0.
        /// </summary>
        public static string OrderAndPage(DynamicParameters parameters, IDictionary<string, string> columns, string sortBy, string defaultColumn, string key,
            int sortDirection, int pageNumber, int pageSize)
        {
            string column;
            if (sortBy == null || !columns.TryGetValue(sortBy.ToLowerInvariant(), out column))
            {
                column = defaultColumn;
            }

            var sql = $" ORDER BY {column}{(sortDirection == 1 ? " DESC NULLS LAST" : string.Empty)}, {key}";
            if (pageSize <= 0)
            {
                return sql;
            }

            parameters.Add("pageSize", pageSize);
            parameters.Add("offset", (Math.Max(pageNumber, 1) - 1) * pageSize);
            return sql + " LIMIT @pageSize OFFSET @offset";
        }
    }
}
