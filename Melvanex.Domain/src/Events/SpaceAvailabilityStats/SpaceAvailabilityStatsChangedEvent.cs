using System;
using System.Collections.Generic;
using Melvanex.Infrastructure.Messaging.Base;

namespace Melvanex.Domain.Events.SpaceAvailabilityStats
{
    /// <summary>
    /// The availability of spaces changed in the listed assets; each entry is (asset id, broker id).
    /// </summary>
    public class SpaceAvailabilityStatsChangedEvent : IEvent
    {
        public IList<Tuple<int, int>> Ids { get; } = new List<Tuple<int, int>>();
    }
}
