using Melvanex.Domain.Aggregates.SpaceAgg;
using Melvanex.Infrastructure.Messaging.Base;

namespace Melvanex.Domain.Events.SpaceAvailabilityStats
{
    /// <summary>
    /// A space was archived, so its asset's availability changed.
    /// </summary>
    public class SpaceAvailabilityStatsChangedSinceSpaceArchivedEvent : IEvent
    {
        public SpaceAvailabilityStatsChangedSinceSpaceArchivedEvent(Space space)
        {
            Space = space;
        }

        public Space Space { get; }
    }
}
