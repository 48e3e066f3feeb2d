/*
 * Messaging event naming a newly created broker by id only; BrokerId is set once in the
 * constructor.
 */
using Melvanex.Infrastructure.Messaging.Base;

namespace Melvanex.Domain.Events.Broker
{
    /// <summary>
    /// A broker was created.
    /// </summary>
    public class BrokerCreatedEvent : IEvent
    {
        public BrokerCreatedEvent(int brokerId)
        {
            BrokerId = brokerId;
        }

        public int BrokerId { get; }
    }
}
