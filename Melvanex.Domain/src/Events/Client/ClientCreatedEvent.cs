/*
 * Messaging event naming a newly created client by id only; ClientId is set once in the
 * constructor.
 */
using Melvanex.Infrastructure.Messaging.Base;

namespace Melvanex.Domain.Events.Client
{
    /// <summary>
    /// A client was created.
    /// </summary>
    public class ClientCreatedEvent : IEvent
    {
        public ClientCreatedEvent(int clientId)
        {
            ClientId = clientId;
        }

        public int ClientId { get; }
    }
}
