/*
 * Immutable message for the messaging layer: every value is set once in the constructor and read
 * through get-only properties.
 */
using Melvanex.Infrastructure.Messaging.Base;

namespace Melvanex.Domain.Events.Deal
{
    /// <summary>
    /// A user moved a deal from one stage to another.
    /// </summary>
    public class DealStageChangedEvent : IEvent
    {
        /// <summary>
        /// The two stage ids are plain ints, so swapping original and current compiles but reports
        /// the move in reverse.
        /// </summary>
        public DealStageChangedEvent(int originalStageId, int currentStageId, int dealId, int userId)
        {
            OriginalStageId = originalStageId;
            CurrentStageId = currentStageId;
            DealId = dealId;
            UserId = userId;
        }

        public int OriginalStageId { get; }

        public int CurrentStageId { get; }

        public int DealId { get; }

        public int UserId { get; }
    }
}
