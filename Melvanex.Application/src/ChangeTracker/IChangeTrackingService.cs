/*
 * Combines handler roles for the six deal event types with SaveChanges. SaveChanges accepts a
 * sequence of Change, the same type the IDealChangeTracker overloads return.
 */
using System.Collections.Generic;
using Melvanex.Domain.Aggregates.JournalAgg;
using Melvanex.Domain.Events.Deal;
using Melvanex.Infrastructure.Messaging.Base;

namespace Melvanex.Application.ChangeTracker
{
    public interface IChangeTrackingService : IEventHandler<DealChangedEvent>,
        IEventHandler<DealContactsUpdatedEvent>,
        IEventHandler<DealOptionsUpdatedEvent>,
        IEventHandler<DealAttachmentAddedEvent>,
        IEventHandler<DealStageChangedEvent>,
        IEventHandler<DealDeadEvent>
    {
        void SaveChanges(IEnumerable<Change> changes);
    }
}
