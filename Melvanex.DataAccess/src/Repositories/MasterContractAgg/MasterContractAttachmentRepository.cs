/*
 * Repository for master contract attachments over the MasterContractAttachments table. Every
 * operation is inherited from the generic Repository base.
 */
using Melvanex.DataAccess.Base;
using Melvanex.Domain.Aggregates.MasterContractAgg;

namespace Melvanex.DataAccess.Repositories.MasterContractAgg
{
    /// <summary>
    /// Documents attached to master contracts, table "mastercontractattachments".
    /// </summary>
    public class MasterContractAttachmentRepository : Repository<MasterContractAttachment>, IMasterContractAttachmentRepository
    {
        public MasterContractAttachmentRepository(string connectionStringName = DefaultConnectionName)
            : base("MasterContractAttachments", connectionStringName)
        {
        }
    }
}
