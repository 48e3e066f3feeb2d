using Melvanex.Infrastructure.Messaging.Base;

namespace Melvanex.Domain.Events.ContractComment
{
    /// <summary>
    /// A comment was written on a master contract.
    /// </summary>
    public class ContractCommentCreatedEvent : IEvent
    {
        public ContractCommentCreatedEvent(int masterContractId)
        {
            MasterContractId = masterContractId;
        }

        public int MasterContractId { get; }
    }
}
