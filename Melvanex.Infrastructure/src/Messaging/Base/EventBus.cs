using System.Collections.Generic;
using System.Linq;

namespace Melvanex.Infrastructure.Messaging.Base
{
    /// <summary>
    /// In-process event bus: a published event, or the body of an envelope, goes at once to every
    /// registered handler that implements IEventHandler for its type. An event without handlers is
    /// dropped.
    /// </summary>
    public class EventBus : IEventBus
    {
        private readonly List<object> _handlers;

        public EventBus(params object[] handlers)
        {
            _handlers = handlers.ToList();
        }

        public void Publish<T>(T message)
        {
            object body = message;
            var envelope = message?.GetType();
            if (envelope != null && envelope.IsGenericType && envelope.GetGenericTypeDefinition() == typeof(Envelope<>))
            {
                body = envelope.GetProperty(nameof(Envelope<T>.Body)).GetValue(message);
            }
            if (body == null)
            {
                return;
            }
            foreach (var handler in _handlers)
            {
                foreach (var contract in handler.GetType().GetInterfaces()
                    .Where(i => i.IsGenericType && i.GetGenericTypeDefinition() == typeof(IEventHandler<>)
                                && i.GetGenericArguments()[0].IsInstanceOfType(body)))
                {
                    contract.GetMethod(nameof(IEventHandler<T>.Handle)).Invoke(handler, new[] { body });
                }
            }
        }
    }
}
