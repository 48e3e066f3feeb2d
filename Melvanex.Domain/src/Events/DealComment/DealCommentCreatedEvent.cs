using Melvanex.Infrastructure.Messaging.Base;

namespace Melvanex.Domain.Events.DealComment
{
    /// <summary>
    /// A comment was written on a deal.
    /// </summary>
    public class DealCommentCreatedEvent : IEvent
    {
        public DealCommentCreatedEvent(int dealId)
        {
            DealId = dealId;
        }

        public int DealId { get; }
    }
}
