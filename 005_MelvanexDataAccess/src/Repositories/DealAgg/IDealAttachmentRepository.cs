using System.Threading.Tasks;
using Melvanex.DataAccess.Base;
using Melvanex.Domain.Aggregates.DealAgg;

namespace Melvanex.DataAccess.Repositories.DealAgg
{
    /// <summary>
    /// Documents attached to deals.
    /// </summary>
    public interface IDealAttachmentRepository : IRepository<DealAttachment>
    {
        /// <summary>
        /// Inserts the attachment on its own connection and sets its Id.
        /// </summary>
        Task SaveAsync(DealAttachment attachment);

        Task RemoveAsync(DealAttachment attachment);

        IRepositoryUnitOfWork CreateUnitOfWork();
    }
}
