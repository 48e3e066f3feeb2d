/*
 * Stamps Change records with shared metadata. The timestamp, user, entity type and entity id are
 * given once to the constructor and copied into each Change that NewChange produces.
 */
using System;
using Melvanex.Domain.Aggregates.JournalAgg;

namespace Melvanex.Application.ChangeTracker.Deal
{
    public class DealChangeBuilder
    {
        public int Id { get; }
        public DateTime? Timestamp { get; }
        public int UserId { get; }
        public EntityType EntityType { get; }
        public int EntityId { get; }

        public Guid CorrelationId { get; }

        public DealChangeBuilder(DateTime? timestamp, 
            int userId, 
            EntityType entityType, 
            int entityId)
        {
            Timestamp = timestamp;
            UserId = userId;
            EntityType = entityType;
            EntityId = entityId;
            // Generated once per builder, so every Change it creates carries the same correlation
            // id and the group can be found together.
            CorrelationId = Guid.NewGuid();
        }


        /// <summary>
        /// Mind the argument order: newValue comes before oldValue, so NewChange(type, "Name", "B",
        /// "A") records Name changing from A to B. Omitted arguments stay null.
        /// </summary>
        public Change NewChange(ChangeType changeType, 
            string propertyName = null, 
            string newValue = null, 
            string oldValue = null )
        {
            return new Change
            {
                ChangeType      = changeType,
                UserId          = UserId,
                EntityId        = EntityId,
                CorrelationId   = CorrelationId,
                EntityType      = EntityType,
                NewValue        = newValue,
                OldValue        = oldValue,
                Timestamp       = Timestamp,
                PropertyName    = propertyName,
            };
        }
    }
}
