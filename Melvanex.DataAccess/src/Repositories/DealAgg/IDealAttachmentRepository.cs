using Melvanex.DataAccess.Base;
using Melvanex.Domain.Aggregates.DealAgg;

namespace Melvanex.DataAccess.Repositories.DealAgg
{
    /// <summary>
    /// Documents attached to deals.
    /// </summary>
    public interface IDealAttachmentRepository : IRepository<DealAttachment>
    {
    }
}
