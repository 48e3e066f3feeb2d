using System;

namespace Melvanex.Domain.Aggregates.JournalAgg
{
    /// <summary>
    /// The latest journal row of an entity as one flat row, with the name of the user who wrote it.
    /// </summary>
    public class ChangeSearchItem
    {
        public Guid CorrelationId { get; set; }

        public EntityType EntityType { get; set; }

        public int EntityId { get; set; }

        public int UserId { get; set; }

        public string UserName { get; set; }

        public DateTime Timestamp { get; set; }

        public ChangeType ChangeType { get; set; }

        public string PropertyName { get; set; }

        public string OldValue { get; set; }

        public string NewValue { get; set; }
    }
}
