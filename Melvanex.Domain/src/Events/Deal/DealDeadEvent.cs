using Melvanex.Infrastructure.Messaging.Base;

namespace Melvanex.Domain.Events.Deal
{
    /// <summary>
    /// A user marked a deal dead.
    /// </summary>
    public class DealDeadEvent : IEvent
    {
        public DealDeadEvent(int dealId, int userId)
        {
            DealId = dealId;
            UserId = userId;
        }

        public int DealId { get; }

        public int UserId { get; }
    }
}
