/*
 * Declares one Calculate overload per deal event type, each returning the Change records for that
 * event, so callers pick the overload by the event's static type.
 */
using System.Collections.Generic;
using Melvanex.Domain.Aggregates.DealAgg;
using Melvanex.Domain.Aggregates.JournalAgg;
using Melvanex.Domain.Events.Deal;

namespace Melvanex.Application.ChangeTracker.Deal
{
    public interface IDealChangeTracker
    {  
        IEnumerable<Change> Calculate(DealChangedEvent evt);
        IEnumerable<Change> Calculate(DealContactsUpdatedEvent evt);
        IEnumerable<Change> Calculate(DealOptionsUpdatedEvent evt);
        IEnumerable<Change> Calculate(DealAttachmentAddedEvent evt);
        IEnumerable<Change> Calculate(DealStageChangedEvent evt);
        IEnumerable<Change> Calculate(DealDeadEvent evt);
    }
}
