using Melvanex.Domain.Aggregates.SpaceAgg;
using Melvanex.Infrastructure.Messaging.Base;

namespace Melvanex.Domain.Events.SpaceAvailabilityStats
{
    /// <summary>
    /// A space was created, so its asset's availability changed.
    /// </summary>
    public class SpaceAvailabilityStatsChangedSinceSpaceCreatedEvent : IEvent
    {
        public SpaceAvailabilityStatsChangedSinceSpaceCreatedEvent(FullSpace space)
        {
            Space = space;
        }

        public Space Space { get; }
    }
}
