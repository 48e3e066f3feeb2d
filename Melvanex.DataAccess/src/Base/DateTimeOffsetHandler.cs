using System;
using System.Data;
using Dapper;
using Npgsql;
using NpgsqlTypes;

namespace Melvanex.DataAccess.Base
{
    /// <summary>
    /// Maps DateTimeOffset properties to timestamptz: Npgsql 5 reads timestamptz as a DateTime,
    /// which Dapper cannot put into a DateTimeOffset. Values are written and read as UTC; a
    /// timestamp without time zone is taken as UTC.
    /// </summary>
    public class DateTimeOffsetHandler : SqlMapper.TypeHandler<DateTimeOffset>
    {
        private static readonly object Gate = new object();
        private static bool _registered;

        public static void Register()
        {
            lock (Gate)
            {
                if (!_registered)
                {
                    SqlMapper.AddTypeHandler(new DateTimeOffsetHandler());
                    _registered = true;
                }
            }
        }

        public override void SetValue(IDbDataParameter parameter, DateTimeOffset value)
        {
            parameter.Value = value.ToUniversalTime();
            if (parameter is NpgsqlParameter npgsqlParameter)
            {
                npgsqlParameter.NpgsqlDbType = NpgsqlDbType.TimestampTz;
            }
        }

        public override DateTimeOffset Parse(object value)
        {
            switch (value)
            {
                case DateTimeOffset offset:
                    return offset;
                case DateTime dateTime:
                    var utc = dateTime.Kind == DateTimeKind.Local ? dateTime.ToUniversalTime() : DateTime.SpecifyKind(dateTime, DateTimeKind.Utc);
                    return new DateTimeOffset(utc, TimeSpan.Zero);
                default:
                    return DateTimeOffset.Parse(value.ToString());
            }
        }
    }
}
