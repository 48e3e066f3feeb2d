/*
 * Messaging event naming a changed broker by id only; BrokerId is set once in the constructor.
 */
using Melvanex.Infrastructure.Messaging.Base;

namespace Melvanex.Domain.Events.Broker
{
    /// <summary>
    /// A broker changed.
    /// </summary>
    public class BrokerChangedEvent : IEvent
    {
        public BrokerChangedEvent(int brokerId)
        {
            BrokerId = brokerId;
        }

        public int BrokerId { get; }
    }
}
