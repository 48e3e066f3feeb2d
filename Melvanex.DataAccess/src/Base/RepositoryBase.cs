/*
 * Base class for all repositories. It reads a named connection string from configuration when
 * constructed and offers Query and Execute helpers that all go through Run or RunAsync. With a
 * context, the work runs on the context's connection and its current transaction; that transaction
 * is null outside a unit of work, so the statement autocommits. Without a context, a new
 * connection is opened for that one call and disposed afterwards. The static constructor registers
 * the DateTimeOffset handler before any repository is used.
 */
using System;
using System.Collections.Generic;
using System.Configuration;
using System.Data;
using System.Threading.Tasks;
using Dapper;
using Npgsql;

namespace Melvanex.DataAccess.Base
{
    /// <summary>
    /// Connection handling for repositories: a call given a context runs on its connection and
    /// transaction, a call without one opens (and closes) its own connection.
    /// </summary>
    public abstract class RepositoryBase : IDisposable
    {
        public const string DefaultConnectionName = "DefaultConnection";

        static RepositoryBase()
        {
            // Register has its own guard, so registration happens once even if other code also
            // calls it.
            DateTimeOffsetHandler.Register();
        }

        protected RepositoryBase(string connectionStringName = DefaultConnectionName)
        {
            // A missing connection string name fails when the repository is constructed, not at
            // its first query.
            var setting = ConfigurationManager.ConnectionStrings[connectionStringName];
            if (setting == null)
            {
                throw new ConfigurationErrorsException($"Connection string '{connectionStringName}' is not configured");
            }

            ConnectionString = setting.ConnectionString;
        }

        protected string ConnectionString { get; }

        public IDbContext CreateContext()
        {
            // Each call opens a new connection inside a new context. The caller owns it and must
            // dispose it, which also rolls back an uncommitted transaction.
            return new DbContext(ConnectionString);
        }

        protected async Task<TResult> RunAsync<TResult>(IDbContext context, Func<IDbConnection, IDbTransaction, Task<TResult>> work)
        {
            if (context != null)
            {
                // context.Transaction is passed even when it is null; Dapper then runs the command
                // outside any transaction.
                return await work(context.Connection, context.Transaction).ConfigureAwait(false);
            }

            // The connection is disposed when the awaited work completes. Dapper's default
            // buffered queries have read all rows by then, so the returned results can still be
            // used.
            using (var connection = new NpgsqlConnection(ConnectionString))
            {
                await connection.OpenAsync().ConfigureAwait(false);
                return await work(connection, null).ConfigureAwait(false);
            }
        }

        protected TResult Run<TResult>(IDbContext context, Func<IDbConnection, IDbTransaction, TResult> work)
        {
            if (context != null)
            {
                return work(context.Connection, context.Transaction);
            }

            using (var connection = new NpgsqlConnection(ConnectionString))
            {
                connection.Open();
                return work(connection, null);
            }
        }

        /// <summary>
        /// Each helper defaults to no context, so reads in the derived repositories open their own
        /// connection.
        /// </summary>
        protected Task<IEnumerable<TRow>> QueryAsync<TRow>(string sql, object param = null, IDbContext context = null)
        {
            return RunAsync(context, (c, t) => c.QueryAsync<TRow>(sql, param, t));
        }

        protected Task<TRow> QueryFirstOrDefaultAsync<TRow>(string sql, object param = null, IDbContext context = null)
        {
            return RunAsync(context, (c, t) => c.QueryFirstOrDefaultAsync<TRow>(sql, param, t));
        }

        protected Task<int> ExecuteAsync(string sql, object param = null, IDbContext context = null)
        {
            return RunAsync(context, (c, t) => c.ExecuteAsync(sql, param, t));
        }

        protected IEnumerable<TRow> Query<TRow>(string sql, object param = null, IDbContext context = null)
        {
            return Run(context, (c, t) => c.Query<TRow>(sql, param, t));
        }

        protected TRow QueryFirstOrDefault<TRow>(string sql, object param = null, IDbContext context = null)
        {
            return Run(context, (c, t) => c.QueryFirstOrDefault<TRow>(sql, param, t));
        }

        protected int Execute(string sql, object param = null, IDbContext context = null)
        {
            return Run(context, (c, t) => c.Execute(sql, param, t));
        }

        /// <summary>
        /// Nothing to release: connections live only as long as a call or a context.
        /// </summary>
        public virtual void Dispose()
        {
        }
    }
}
