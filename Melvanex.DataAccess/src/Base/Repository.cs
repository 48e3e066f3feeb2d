/*
 * Generic CRUD over a single table, built from SQL strings that Dapper runs. Reads select from
 * Source and use SpecificationSql to turn specifications and orderings into WHERE and ORDER BY,
 * with their values passed as DynamicParameters. Writes first look up the table's columns in
 * information_schema, which happens once per table name and is then cached. They then pick the
 * entity properties that match those columns and build an INSERT or UPDATE. Every statement runs
 * through Run or RunAsync, on the given context or on a connection of its own. An insert returns
 * the new "id" through RETURNING and writes it back into the entity's Id.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Reflection;
using System.Threading.Tasks;
using Dapper;
using Melvanex.Domain.Specifications;
using Melvanex.Infrastructure.Logging.Base;

namespace Melvanex.DataAccess.Base
{
    /// <summary>
    /// Dapper repository over one table whose columns are the entity's property names (lower
    /// case) and whose key is an integer "id". Inserts and updates write the entity's simple-typed
    /// properties that exist as columns of the table.
    /// </summary>
    public abstract class Repository<T> : RepositoryBase, IRepository<T> where T : class
    {
        private static readonly ILogger Logger = LoggerFactory.CreateLog();

        /// <summary>
        /// The cache is keyed by the lower-cased table name. Because it is a static field of a
        /// generic class, each entity type T has its own cache. It is filled on the first write and
        /// never cleared, so columns added later are not seen by a running process.
        /// </summary>
        private static readonly ConcurrentDictionary<string, HashSet<string>> TableColumns =
            new ConcurrentDictionary<string, HashSet<string>>();

        /// <summary>
        /// Id is looked up once per T. When T has no Id property this is null: SetId then leaves
        /// the entity alone, and GetId throws.
        /// </summary>
        private static readonly PropertyInfo IdProperty = typeof(T).GetProperty("Id");

        protected Repository(string tableName, string connectionStringName = DefaultConnectionName)
            : base(connectionStringName)
        {
            // Touching JsonColumn runs its static constructor, so the Location handler is
            // registered before any query maps that type.
            JsonColumn.EnsureRegistered();
            TableName = tableName;
        }

        protected string TableName { get; }

        /// <summary>
        /// What reads select from: the table, or a subquery "(SELECT ...) AS x" when the entity
        /// needs joined columns.
        /// </summary>
        protected virtual string Source => SpecificationSql.Quote(TableName);

        public Task<T> FindByIdAsync(int id)
        {
            // Returns null when no row matches. The "id" column must exist in whatever Source
            // selects from.
            return QueryFirstOrDefaultAsync<T>($"SELECT * FROM {Source} WHERE \"id\" = @id", new { id });
        }

        public T FindById(int id)
        {
            return QueryFirstOrDefault<T>($"SELECT * FROM {Source} WHERE \"id\" = @id", new { id });
        }

        public Task<T> FindSingleAsync(Specification specification, Ordering order = null)
        {
            var parameters = new DynamicParameters();
            // LIMIT 1 comes after the ORDER BY, so with an ordering this is the first row in that
            // order. Without an ordering, the database decides which matching row comes back.
            return QueryFirstOrDefaultAsync<T>(SelectSql(specification, order, parameters) + " LIMIT 1", parameters);
        }

        public Task<IEnumerable<T>> FindAsync(Specification specification, Ordering order = null)
        {
            var parameters = new DynamicParameters();
            // Where names the parameters @w0, @w1 and so on, in the order of the criteria.
            return QueryAsync<T>(SelectSql(specification, order, parameters), parameters);
        }

        public IEnumerable<T> Find(Specification specification, Ordering order = null)
        {
            var parameters = new DynamicParameters();
            return Query<T>(SelectSql(specification, order, parameters), parameters);
        }

        /// <summary>
        /// Inserts the row, sets the entity's Id to the new key and returns it.
        /// </summary>
        public async Task<int> InsertAsync(T entity, IDbContext context)
        {
            // The lambda yields the new id from RETURNING, or 0 when the table has no "id" column.
            var id = await RunAsync(context, (c, t) =>
            {
                var sql = InsertSql(c, t, entity, out var parameters, out var returnsId);
                // ContinueWith turns the affected row count into 0, so both branches give a
                // Task<int> of the id.
                return returnsId ? c.ExecuteScalarAsync<int>(sql, parameters, t) : c.ExecuteAsync(sql, parameters, t).ContinueWith(r => 0);
            }).ConfigureAwait(false);
            // SetId writes the key into the entity only when it is nonzero.
            return SetId(entity, id);
        }

        public int Insert(T entity, IDbContext context)
        {
            return SetId(entity, Run(context, (c, t) =>
            {
                var sql = InsertSql(c, t, entity, out var parameters, out var returnsId);
                // Multiplying the row count by 0 gives 0 for tables without "id", the same result
                // as the async path, so SetId leaves Id untouched.
                return returnsId ? c.ExecuteScalar<int>(sql, parameters, t) : c.Execute(sql, parameters, t) * 0;
            }));
        }

        public Task UpdateAsync(T entity, IDbContext context)
        {
            // UpdateAsync drops the affected row count. Update returns it, which is 0 when no row
            // has the entity's id.
            return RunAsync(context, (c, t) => c.ExecuteAsync(UpdateSql(c, t, entity, out var parameters), parameters, t));
        }

        public int Update(T entity, IDbContext context)
        {
            return Run(context, (c, t) => c.Execute(UpdateSql(c, t, entity, out var parameters), parameters, t));
        }

        public async Task<bool> DeleteAsync(T entity, IDbContext context)
        {
            var sql = $"DELETE FROM {SpecificationSql.Quote(TableName)} WHERE \"id\" = @id";
            // GetId throws for an entity type without Id. Comparing with > 0 makes a missing row
            // return false.
            return await ExecuteAsync(sql, new { id = GetId(entity) }, context).ConfigureAwait(false) > 0;
        }

        public Task<int> DeleteAsync(Specification specification, IDbContext context)
        {
            var parameters = new DynamicParameters();
            // A null or empty specification produces no WHERE, so every row of the table is
            // deleted.
            return ExecuteAsync(DeleteSql(specification, parameters), parameters, context);
        }

        public int Delete(Specification specification, IDbContext context)
        {
            var parameters = new DynamicParameters();
            return Execute(DeleteSql(specification, parameters), parameters, context);
        }

        protected string SelectSql(Specification specification, Ordering order, DynamicParameters parameters)
        {
            // For example, a single criterion Name = "x" ordered by Name descending, on the
            // default Source of table "Assets", gives: SELECT * FROM "assets" WHERE "name" = @w0
            // ORDER BY "name" DESC.
            return $"SELECT * FROM {Source}" + SpecificationSql.Where(specification, parameters) + SpecificationSql.OrderBy(order);
        }

        private string DeleteSql(Specification specification, DynamicParameters parameters)
        {
            Logger.Debug($"Repository: deleting from {TableName} by specification");
            return $"DELETE FROM {SpecificationSql.Quote(TableName)}" + SpecificationSql.Where(specification, parameters);
        }

        private string InsertSql(IDbConnection connection, IDbTransaction transaction, T entity, out DynamicParameters parameters, out bool returnsId)
        {
            // The columns are read on the caller's connection and inside its transaction.
            var columns = GetColumns(connection, transaction);
            var properties = WritableProperties(columns);
            parameters = ToParameters(entity, properties);
            // Whether RETURNING is added depends only on whether the table has an "id" column.
            returnsId = columns.Contains("id");
            var names = string.Join(", ", properties.Select(p => SpecificationSql.Quote(p.Name)));
            var values = string.Join(", ", properties.Select(p => "@" + p.Name));
            // For example, an entity whose writable properties are Name and State gives INSERT
            // INTO "assets" ("name", "state") VALUES (@Name, @State) RETURNING "id".
            return $"INSERT INTO {SpecificationSql.Quote(TableName)} ({names}) VALUES ({values})" + (returnsId ? " RETURNING \"id\"" : string.Empty);
        }

        private string UpdateSql(IDbConnection connection, IDbTransaction transaction, T entity, out DynamicParameters parameters)
        {
            var properties = WritableProperties(GetColumns(connection, transaction));
            parameters = ToParameters(entity, properties);
            // Id is kept out of the property list, so this @id parameter does not clash with a
            // property parameter.
            parameters.Add("id", GetId(entity));
            var assignments = string.Join(", ", properties.Select(p => SpecificationSql.Quote(p.Name) + " = @" + p.Name));
            // Every matched property is written, so a property left null sets its column to NULL.
            return $"UPDATE {SpecificationSql.Quote(TableName)} SET {assignments} WHERE \"id\" = @id";
        }

        private static DynamicParameters ToParameters(T entity, IEnumerable<PropertyInfo> properties)
        {
            var parameters = new DynamicParameters();
            foreach (var property in properties)
            {
                var value = property.GetValue(entity);
                // JSON value objects are passed unchanged so their handler can mark them as jsonb.
                // Every other value goes through ToDbValue, which turns enums into their number.
                if (JsonColumn.IsJsonType(property.PropertyType))
                {
                    // The registered type handler writes it as jsonb.
                    parameters.Add(property.Name, value);
                    continue;
                }

                parameters.Add(property.Name, SpecificationSql.ToDbValue(value));
            }

            return parameters;
        }

        /// <summary>
        /// The public, writable, simple-typed (or JSON value object) properties other than Id that the table has columns for.
        /// </summary>
        private static List<PropertyInfo> WritableProperties(HashSet<string> columns)
        {
            return typeof(T).GetProperties(BindingFlags.Public | BindingFlags.Instance)
                .Where(p => p.CanRead && p.CanWrite && p.GetIndexParameters().Length == 0)
                .Where(p => IsSimple(p.PropertyType) || JsonColumn.IsJsonType(p.PropertyType))
                .Where(p => !string.Equals(p.Name, "Id", StringComparison.OrdinalIgnoreCase))
                .Where(p => columns.Contains(p.Name.ToLowerInvariant()))
                .ToList();
        }

        private static bool IsSimple(Type type)
        {
            // Nullable is unwrapped first, so int? and nullable enums count as simple types.
            type = Nullable.GetUnderlyingType(type) ?? type;
            return type.IsPrimitive || type.IsEnum || type == typeof(string) || type == typeof(decimal)
                || type == typeof(DateTime) || type == typeof(DateTimeOffset) || type == typeof(Guid)
                || type == typeof(TimeSpan) || type == typeof(byte[]);
        }

        private HashSet<string> GetColumns(IDbConnection connection, IDbTransaction transaction)
        {
            var table = TableName.ToLowerInvariant();
            // The query is limited to the connection's current_schema(). A table that is missing
            // there gives an empty set, which leaves no writable properties. If two calls fill the
            // cache at the same time, both may run the query, and one result is kept.
            return TableColumns.GetOrAdd(table, name => new HashSet<string>(connection.Query<string>(
                "SELECT column_name FROM information_schema.columns WHERE table_schema = current_schema() AND table_name = @name",
                new { name }, transaction)));
        }

        private static int SetId(T entity, int id)
        {
            // Only a writable int Id is set. An id of 0 means no key came back, so the entity's Id
            // stays as it was.
            if (id != 0 && IdProperty != null && IdProperty.CanWrite && IdProperty.PropertyType == typeof(int))
            {
                IdProperty.SetValue(entity, id);
            }

            return id;
        }

        private static int GetId(T entity)
        {
            if (IdProperty == null)
            {
                throw new InvalidOperationException($"{typeof(T).Name} has no Id property");
            }

            // Convert.ToInt32 also takes other numeric Id types, and a null Id becomes 0.
            return Convert.ToInt32(IdProperty.GetValue(entity));
        }
    }
}
