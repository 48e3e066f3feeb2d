namespace Melvanex.Infrastructure.Messaging.Base
{
    /// <summary>
    /// Hands a published message to every handler registered for its type.
    /// </summary>
    public interface IEventBus
    {
        void Publish<T>(T message);
    }
}
