using Melvanex.Infrastructure.Messaging.Base;

namespace Melvanex.Domain.Events.Deal
{
    /// <summary>
    /// A user changed the options offered in a deal.
    /// </summary>
    public class DealOptionsUpdatedEvent : IEvent
    {
        public DealOptionsUpdatedEvent(int dealId, int userId)
        {
            DealId = dealId;
            UserId = userId;
        }

        public int DealId { get; }

        public int UserId { get; }
    }
}
