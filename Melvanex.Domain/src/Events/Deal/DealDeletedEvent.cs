using Melvanex.Infrastructure.Messaging.Base;

namespace Melvanex.Domain.Events.Deal
{
    /// <summary>
    /// A deal was deleted.
    /// </summary>
    public class DealDeletedEvent : IEvent
    {
    }
}
