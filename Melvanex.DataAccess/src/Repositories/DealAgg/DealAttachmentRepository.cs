/*
 * Binds the generic Repository operations for DealAttachment to the DealAttachments table name,
 * adding no queries of its own.
 */
using Melvanex.DataAccess.Base;
using Melvanex.Domain.Aggregates.DealAgg;

namespace Melvanex.DataAccess.Repositories.DealAgg
{
    /// <summary>
    /// Documents attached to deals, table "dealattachments".
    /// </summary>
    public class DealAttachmentRepository : Repository<DealAttachment>, IDealAttachmentRepository
    {
        public DealAttachmentRepository(string connectionStringName = DefaultConnectionName)
            : base("DealAttachments", connectionStringName)
        {
        }
    }
}
