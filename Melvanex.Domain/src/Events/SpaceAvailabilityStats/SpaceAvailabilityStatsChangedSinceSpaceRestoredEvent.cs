using Melvanex.Domain.Aggregates.SpaceAgg;
using Melvanex.Infrastructure.Messaging.Base;

namespace Melvanex.Domain.Events.SpaceAvailabilityStats
{
    /// <summary>
    /// An archived space was restored, so its asset's availability changed.
    /// </summary>
    public class SpaceAvailabilityStatsChangedSinceSpaceRestoredEvent : IEvent
    {
        public SpaceAvailabilityStatsChangedSinceSpaceRestoredEvent(Space space)
        {
            Space = space;
        }

        public Space Space { get; }
    }
}
