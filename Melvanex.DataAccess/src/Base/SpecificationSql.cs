using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using Dapper;
using Melvanex.Domain.Specifications;

namespace Melvanex.DataAccess.Base
{
    /// <summary>
    /// Renders specifications as a parameterised WHERE and orderings as ORDER BY. Identifiers are
    /// property names, lower-cased and quoted (the same as PostgreSQL folding an unquoted name,
    /// but safe for reserved words such as "order").
    /// </summary>
    public static class SpecificationSql
    {
        private static readonly Regex IdentifierPattern = new Regex("^[A-Za-z_][A-Za-z0-9_]*$", RegexOptions.Compiled);

        public static string Quote(string identifier)
        {
            if (identifier == null || !IdentifierPattern.IsMatch(identifier))
            {
                throw new ArgumentException($"Invalid SQL identifier '{identifier}'");
            }

            return "\"" + identifier.ToLowerInvariant() + "\"";
        }

        /// <summary>
        /// " WHERE a = @w0 AND ..." (empty for no criteria); values go into parameters.
        /// </summary>
        public static string Where(Specification specification, DynamicParameters parameters)
        {
            if (specification == null || specification.Criteria.Count == 0)
            {
                return string.Empty;
            }

            var conditions = new List<string>();
            for (var i = 0; i < specification.Criteria.Count; i++)
            {
                var criterion = specification.Criteria[i];
                conditions.Add(Condition(criterion, "w" + i, parameters));
            }

            return " WHERE " + string.Join(" AND ", conditions);
        }

        private static string Condition(Criterion criterion, string name, DynamicParameters parameters)
        {
            var column = Quote(criterion.Column);
            var value = criterion.Value;
            switch (criterion.Operator)
            {
                case CriterionOperator.IsNull:
                    return column + " IS NULL";
                case CriterionOperator.Equal when value == null:
                    return column + " IS NULL";
                case CriterionOperator.NotEqual when value == null:
                    return column + " IS NOT NULL";
                case CriterionOperator.In:
                    parameters.Add(name, ToArray(value));
                    return $"{column} = ANY(@{name})";
                case CriterionOperator.Like:
                    parameters.Add(name, value?.ToString());
                    return $"{column} ILIKE @{name}";
            }

            parameters.Add(name, ToDbValue(value));
            return $"{column} {(criterion.Operator == CriterionOperator.NotEqual ? "<>" : "=")} @{name}";
        }

        /// <summary>
        /// " ORDER BY col [DESC]", or empty.
        /// </summary>
        public static string OrderBy(Ordering order)
        {
            return order == null ? string.Empty : " ORDER BY " + Quote(order.Column) + (order.Descending ? " DESC" : string.Empty);
        }

        /// <summary>
        /// An ILIKE pattern matching text that contains the given text, its wildcards escaped.
        /// </summary>
        public static string ContainsPattern(string text)
        {
            return "%" + (text ?? string.Empty).Replace("\\", "\\\\").Replace("%", "\\%").Replace("_", "\\_") + "%";
        }

        /// <summary>
        /// A value as the database takes it: enums as their number.
        /// </summary>
        public static object ToDbValue(object value)
        {
            if (value is Enum)
            {
                return Convert.ChangeType(value, Enum.GetUnderlyingType(value.GetType()));
            }

            return value;
        }

        /// <summary>
        /// Any sequence as a typed array, which Npgsql sends as a PostgreSQL array (enums as int).
        /// </summary>
        public static Array ToArray(object values)
        {
            var items = (values as IEnumerable ?? new object[0]).Cast<object>().Select(ToDbValue).ToList();
            var elementType = items.Where(v => v != null).Select(v => v.GetType()).FirstOrDefault() ?? typeof(int);
            var array = Array.CreateInstance(elementType, items.Count);
            for (var i = 0; i < items.Count; i++)
            {
                array.SetValue(items[i], i);
            }

            return array;
        }
    }
}
