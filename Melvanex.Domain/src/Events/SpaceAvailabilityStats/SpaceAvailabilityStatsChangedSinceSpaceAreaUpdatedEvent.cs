/*
 * Messaging event carrying a space together with its area and availability before and after a
 * change, so a handler can work out how the asset's figures shift without loading the old values.
 */
using Melvanex.Domain.Aggregates.SpaceAgg;
using Melvanex.Infrastructure.Messaging.Base;

namespace Melvanex.Domain.Events.SpaceAvailabilityStats
{
    /// <summary>
    /// A space's area or availability changed, so its asset's availability changed.
    /// </summary>
    public class SpaceAvailabilityStatsChangedSinceSpaceAreaUpdatedEvent : IEvent
    {
        /// <summary>
        /// The old and new values are stored as given; nothing here checks them against each other
        /// or against Space.
        /// </summary>
        public SpaceAvailabilityStatsChangedSinceSpaceAreaUpdatedEvent(Space space, decimal oldArea, decimal newArea, bool oldIsAvailable, bool newIsAvailable)
        {
            Space = space;
            OldArea = oldArea;
            NewArea = newArea;
            OldIsAvailable = oldIsAvailable;
            NewIsAvailable = newIsAvailable;
        }

        public Space Space { get; }

        public decimal OldArea { get; }

        public decimal NewArea { get; }

        public bool OldIsAvailable { get; }

        public bool NewIsAvailable { get; }
    }
}
