using Melvanex.Infrastructure.Messaging.Base;

namespace Melvanex.Domain.Events.Contract
{
    /// <summary>
    /// A master contract or one of its contracts changed; ContractId is the master contract's id.
    /// </summary>
    public class ContractChangedEvent : IEvent
    {
        public ContractChangedEvent(int masterContractId)
        {
            ContractId = masterContractId;
        }

        public int ContractId { get; }
    }
}
