using System;

namespace Melvanex.Domain.Aggregates.JournalAgg
{
    /// <summary>
    /// One journal row: a change of one entity by one user. Rows written for the same edit share
    /// a CorrelationId.
    /// </summary>
    public class Change
    {
        public int Id { get; set; }

        public Guid CorrelationId { get; set; }

        public EntityType EntityType { get; set; }

        public int EntityId { get; set; }

        public int UserId { get; set; }

        public DateTime? Timestamp { get; set; }

        public ChangeType ChangeType { get; set; }

        public string PropertyName { get; set; }

        public string OldValue { get; set; }

        public string NewValue { get; set; }
    }
}
