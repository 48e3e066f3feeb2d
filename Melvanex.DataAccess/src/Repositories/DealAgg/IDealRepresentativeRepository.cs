using System.Threading.Tasks;
using Melvanex.DataAccess.Base;
using Melvanex.Domain.Aggregates.DealAgg;

namespace Melvanex.DataAccess.Repositories.DealAgg
{
    /// <summary>
    /// Contacts linked to deals.
    /// </summary>
    public interface IDealRepresentativeRepository : IRepository<DealRepresentative>
    {
        /// <summary>
        /// Inserts the link on its own connection.
        /// </summary>
        Task SaveAsync(DealRepresentative representative);

        Task RemoveAsync(DealRepresentative representative);
    }
}
