namespace Melvanex.Infrastructure.Messaging.Base
{
    /// <summary>
    /// Handles one kind of event published on the event bus.
    /// </summary>
    public interface IEventHandler<TEvent>
    {
        void Handle(TEvent @event);
    }
}
