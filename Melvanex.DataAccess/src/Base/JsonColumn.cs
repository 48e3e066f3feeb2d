/*
 * Keeps the set of types stored as JSON and registers a Dapper handler for each type the first
 * time it is added; the static constructor adds Location. Repositories call IsJsonType to decide
 * whether a property is written as jsonb, and EnsureRegistered only makes sure the static
 * constructor has run. The handler serialises with Json.NET on write, marks the Npgsql parameter
 * as jsonb, and deserialises the column text on read.
 */
using System;
using System.Collections.Generic;
using System.Data;
using Dapper;
using Melvanex.Domain.Aggregates.LocationAgg;
using Newtonsoft.Json;
using Npgsql;
using NpgsqlTypes;

namespace Melvanex.DataAccess.Base
{
    /// <summary>
    /// Value objects stored whole in one jsonb column named like the property (e.g. "location";
    /// query a field with location->>'City').
    /// </summary>
    public static class JsonColumn
    {
        /// <summary>
        /// Every access locks this set, because registration and lookup can run on different
        /// threads.
        /// </summary>
        private static readonly HashSet<Type> Types = new HashSet<Type>();

        static JsonColumn()
        {
            Register<Location>();
        }

        public static bool IsJsonType(Type type)
        {
            lock (Types)
            {
                return Types.Contains(type);
            }
        }

        public static void Register<TValue>() where TValue : class
        {
            lock (Types)
            {
                // Add returns false for a type that is already in the set, so each type gets only
                // one handler.
                if (Types.Add(typeof(TValue)))
                {
                    SqlMapper.AddTypeHandler(new Handler<TValue>());
                }
            }
        }

        /// <summary>
        /// Forces the static registration to run.
        /// </summary>
        internal static void EnsureRegistered()
        {
        }

        private class Handler<TValue> : SqlMapper.TypeHandler<TValue> where TValue : class
        {
            public override void SetValue(IDbDataParameter parameter, TValue value)
            {
                // A null value object is written as SQL NULL rather than as JSON text.
                parameter.Value = value == null ? (object)DBNull.Value : JsonConvert.SerializeObject(value);
                if (parameter is NpgsqlParameter npgsqlParameter)
                {
                    npgsqlParameter.NpgsqlDbType = NpgsqlDbType.Jsonb;
                }
            }

            public override TValue Parse(object value)
            {
                // A NULL column reads back as a null value object.
                return value == null || value is DBNull ? null : JsonConvert.DeserializeObject<TValue>(value.ToString());
            }
        }
    }
}
