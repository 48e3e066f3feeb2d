using System;
using System.Data;
using System.Threading.Tasks;
using Npgsql;

namespace Melvanex.DataAccess.Base
{
    /// <summary>
    /// An open connection that repository calls share. Statements run in autocommit mode until
    /// a unit of work begins a transaction; disposing rolls back a transaction not committed.
    /// </summary>
    public interface IDbContext : IDisposable
    {
        NpgsqlConnection Connection { get; }

        /// <summary>
        /// The open transaction, or null when no unit of work is running.
        /// </summary>
        NpgsqlTransaction Transaction { get; }

        IUnitOfWork CreateUnitOfWork();

        IUnitOfWork CreateUnitOfWork(IsolationLevel isolationLevel);

        /// <summary>
        /// Commits the open transaction, if any.
        /// </summary>
        Task Commit();
    }

    /// <summary>
    /// A transaction on a context: SaveChanges commits it, disposing without it rolls back.
    /// </summary>
    public interface IUnitOfWork : IDisposable
    {
        void SaveChanges();
    }
}
