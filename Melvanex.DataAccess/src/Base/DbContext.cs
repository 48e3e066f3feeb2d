/*
 * Opens a PostgreSQL connection as soon as it is built and keeps at most one transaction on it at
 * a time. The first unit of work begins that transaction and owns it. Units created while it is
 * open join it, and their SaveChanges and Dispose do nothing, so only the outer unit commits or
 * rolls back. Commit and the owning unit's SaveChanges both commit and clear Transaction.
 * Disposing the context rolls back anything still open and then closes the connection.
 */
using System.Data;
using System.Threading.Tasks;
using Melvanex.Infrastructure.Logging.Base;
using Npgsql;

namespace Melvanex.DataAccess.Base
{
    /// <summary>
    /// An open PostgreSQL connection plus the transaction a unit of work begins on it.
    /// </summary>
    public class DbContext : IDbContext
    {
        private static readonly ILogger Logger = LoggerFactory.CreateLog();

        public DbContext(string connectionString)
        {
            // The connection is opened in the constructor, so a bad connection string throws here
            // and each context holds a live connection until it is disposed.
            Connection = new NpgsqlConnection(connectionString);
            Connection.Open();
        }

        public NpgsqlConnection Connection { get; }

        public NpgsqlTransaction Transaction { get; private set; }

        public IUnitOfWork CreateUnitOfWork()
        {
            // ReadCommitted is the isolation used when the caller gives none.
            return CreateUnitOfWork(IsolationLevel.ReadCommitted);
        }

        /// <summary>
        /// Begins a transaction unless one is open; a nested unit of work joins the open one and
        /// leaves commit and rollback to the outer one.
        /// </summary>
        public IUnitOfWork CreateUnitOfWork(IsolationLevel isolationLevel)
        {
            // A nested unit ignores the isolationLevel argument, because the open transaction
            // keeps the level it was begun with.
            if (Transaction != null)
            {
                return new UnitOfWork(this, false);
            }

            // Transaction is set before the unit is returned, so repository calls that get this
            // context see it through context.Transaction.
            Transaction = Connection.BeginTransaction(isolationLevel);
            return new UnitOfWork(this, true);
        }

        public Task Commit()
        {
            CommitTransaction();
            return Task.FromResult(0);
        }

        internal void CommitTransaction()
        {
            if (Transaction == null)
            {
                return;
            }

            // After commit the transaction is disposed and cleared, so the next CreateUnitOfWork
            // begins a fresh one and a repeated commit returns at the null check.
            Transaction.Commit();
            Transaction.Dispose();
            Transaction = null;
        }

        internal void RollbackTransaction()
        {
            if (Transaction == null)
            {
                return;
            }

            Logger.Debug("DbContext: rolling back an uncommitted transaction");
            Transaction.Rollback();
            Transaction.Dispose();
            Transaction = null;
        }

        public void Dispose()
        {
            try
            {
                // The finally makes sure the connection is disposed even when the rollback throws.
                RollbackTransaction();
            }
            finally
            {
                Connection.Dispose();
            }
        }

        private class UnitOfWork : IUnitOfWork
        {
            private readonly DbContext _context;
            private readonly bool _ownsTransaction;
            /// <summary>
            /// _done lets a unit act only once: after SaveChanges, its Dispose no longer rolls
            /// back.
            /// </summary>
            private bool _done;

            public UnitOfWork(DbContext context, bool ownsTransaction)
            {
                _context = context;
                _ownsTransaction = ownsTransaction;
            }

            public void SaveChanges()
            {
                if (_ownsTransaction && !_done)
                {
                    _context.CommitTransaction();
                }

                _done = true;
            }

            public void Dispose()
            {
                if (_ownsTransaction && !_done)
                {
                    _context.RollbackTransaction();
                }

                _done = true;
            }
        }
    }
}
