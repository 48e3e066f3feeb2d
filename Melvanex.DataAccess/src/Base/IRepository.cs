using System.Collections.Generic;
using System.Threading.Tasks;
using Melvanex.Domain.Specifications;

namespace Melvanex.DataAccess.Base
{
    /// <summary>
    /// The members every entity repository offers. Writes take the context whose connection and
    /// transaction they run on; reads open their own connection.
    /// </summary>
    public interface IRepository<T> where T : class
    {
        IDbContext CreateContext();

        Task<T> FindByIdAsync(int id);

        T FindById(int id);

        /// <summary>
        /// The first match in the given order, or null.
        /// </summary>
        Task<T> FindSingleAsync(Specification specification, Ordering order = null);

        Task<IEnumerable<T>> FindAsync(Specification specification, Ordering order = null);

        IEnumerable<T> Find(Specification specification, Ordering order = null);

        /// <summary>
        /// Inserts the row and returns its new id.
        /// </summary>
        Task<int> InsertAsync(T entity, IDbContext context);

        int Insert(T entity, IDbContext context);

        Task UpdateAsync(T entity, IDbContext context);

        int Update(T entity, IDbContext context);

        /// <summary>
        /// Deletes the entity's row; false when there was none.
        /// </summary>
        Task<bool> DeleteAsync(T entity, IDbContext context);

        Task<int> DeleteAsync(Specification specification, IDbContext context);

        int Delete(Specification specification, IDbContext context);
    }
}
