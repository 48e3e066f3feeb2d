using System;
using System.Linq;
using System.Reflection;
using Dapper;

namespace Melvanex.DataAccess.Base
{
    /// <summary>
    /// Pieces shared by the search queries: list filters that a null or empty list switches off,
    /// and ORDER BY with paging over the columns of the result row.
    /// </summary>
    public static class SearchSql
    {
        /// <summary>
        /// Adds @name (the values, or none) and @noName (true when the list is null or empty), for
        /// conditions written "(@noName OR x = ANY(@name))".
        /// </summary>
        public static DynamicParameters AddList<TValue>(this DynamicParameters parameters, string name, TValue[] values)
        {
            parameters.Add(name, values ?? new TValue[0]);
            parameters.Add("no" + name, values == null || values.Length == 0);
            return parameters;
        }

        /// <summary>
        /// " ORDER BY column [DESC], id LIMIT .. OFFSET ..": sortBy names a property of TRow in any
        /// case (unknown names sort by defaultSort), sortDirection 1 is descending, pageNumber is
        /// 1-based and pageSize 0 returns all rows.
        /// </summary>
        public static string OrderAndPage<TRow>(string sortBy, int sortDirection, int pageNumber, int pageSize, string defaultSort, DynamicParameters parameters)
        {
            var property = typeof(TRow).GetProperties(BindingFlags.Public | BindingFlags.Instance)
                .FirstOrDefault(p => string.Equals(p.Name, sortBy, StringComparison.OrdinalIgnoreCase));
            var sql = " ORDER BY " + SpecificationSql.Quote(property?.Name ?? defaultSort) + (sortDirection == 1 ? " DESC" : string.Empty) + ", \"id\"";
            if (pageSize <= 0)
            {
                return sql;
            }

            parameters.Add("pageLimit", pageSize);
            parameters.Add("pageOffset", (Math.Max(pageNumber, 1) - 1) * pageSize);
            return sql + " LIMIT @pageLimit OFFSET @pageOffset";
        }
    }
}
