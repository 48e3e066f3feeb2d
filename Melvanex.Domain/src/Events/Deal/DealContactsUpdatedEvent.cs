using Melvanex.Infrastructure.Messaging.Base;

namespace Melvanex.Domain.Events.Deal
{
    /// <summary>
    /// A user changed the contact people of a deal.
    /// </summary>
    public class DealContactsUpdatedEvent : IEvent
    {
        public DealContactsUpdatedEvent(int dealId, int userId)
        {
            DealId = dealId;
            UserId = userId;
        }

        public int DealId { get; }

        public int UserId { get; }
    }
}
