using System;
using System.Collections.Generic;

namespace Melvanex.Domain.Aggregates.JournalAgg
{
    /// <summary>
    /// One edit read back from the journal: the journal rows of one correlation id, with the name
    /// of the user who made them.
    /// </summary>
    public class MultiChange
    {
        public Guid CorrelationId { get; set; }

        public EntityType EntityType { get; set; }

        public int EntityId { get; set; }

        public int UserId { get; set; }

        public string UserName { get; set; }

        public DateTime Timestamp { get; set; }

        public IList<Modification> Modifications { get; set; }
    }
}
