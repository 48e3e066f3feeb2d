using Melvanex.DataAccess.Base;
using Melvanex.Domain.Aggregates.MasterContractAgg;

namespace Melvanex.DataAccess.Repositories.MasterContractAgg
{
    /// <summary>
    /// Documents attached to master contracts.
    /// </summary>
    public interface IMasterContractAttachmentRepository : IRepository<MasterContractAttachment>
    {
    }
}
