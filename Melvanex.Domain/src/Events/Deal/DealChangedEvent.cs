using Melvanex.Domain.Aggregates.DealAgg;
using Melvanex.Infrastructure.Messaging.Base;

namespace Melvanex.Domain.Events.Deal
{
    /// <summary>
    /// A user created a deal (Original is null) or changed its details.
    /// </summary>
    public class DealChangedEvent : IEvent
    {
        public DealChangedEvent(FullDeal original, FullDeal current, int userId)
        {
            Original = original;
            Current = current;
            UserId = userId;
        }

        public FullDeal Original { get; }

        public FullDeal Current { get; }

        public int UserId { get; }
    }
}
