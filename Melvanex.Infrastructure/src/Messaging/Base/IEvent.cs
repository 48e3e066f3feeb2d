namespace Melvanex.Infrastructure.Messaging.Base
{
    /// <summary>
    /// Marks a domain event that the event bus carries.
    /// </summary>
    public interface IEvent
    {
    }
}
