using Melvanex.Infrastructure.Messaging.Base;

namespace Melvanex.Domain.Events.Client
{
    /// <summary>
    /// A client or its representatives changed.
    /// </summary>
    public class ClientChangedEvent : IEvent
    {
        public ClientChangedEvent(int clientId)
        {
            ClientId = clientId;
        }

        public int ClientId { get; }
    }
}
