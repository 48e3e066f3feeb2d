/*
 * Turns deal domain events into persisted change records. Each of the six deal event handlers
 * creates a new DealChangeTracker, asks it to calculate the changes for that event, and passes the
 * result to SaveChanges. SaveChanges writes all of those changes inside a single read-committed
 * unit of work. The service keeps no fields, so no state passes from one event to the next.
 */
using System.Collections.Generic;
using System.Data;
using System.Dynamic;
using Melvanex.Application.ChangeTracker.Deal;
using Melvanex.DataAccess.Repositories.JournalAgg;
using Melvanex.Domain.Aggregates.JournalAgg;
using Melvanex.Domain.Events.Deal;
using Melvanex.Infrastructure.Messaging.Base;

namespace Melvanex.Application.ChangeTracker
{
    /// <summary>
    /// Service responsible for calculating the differences between an old
    /// version of an object and a new version
    /// </summary>
    public class ChangeTrackingService : IChangeTrackingService,
        IEventHandler<DealChangedEvent>,
        IEventHandler<DealContactsUpdatedEvent>,
        IEventHandler<DealOptionsUpdatedEvent>,
        IEventHandler<DealAttachmentAddedEvent>,
        IEventHandler<DealStageChangedEvent>,
        IEventHandler<DealDeadEvent>
    {
        public void Handle(DealChangedEvent @event)
        {
            // A fresh tracker is made for each event. The same three steps repeat in every handler
            // below and differ only in the event type passed to Calculate.
            var changeTracker = new DealChangeTracker();
            var changes = changeTracker.Calculate(@event);
            SaveChanges(changes);
        }

        public void Handle(DealContactsUpdatedEvent @event)
        {
            var changeTracker = new DealChangeTracker();
            var changes = changeTracker.Calculate(@event);
            SaveChanges(changes);
        }

        public void Handle(DealOptionsUpdatedEvent @event)
        {
            var changeTracker = new DealChangeTracker();
            var changes = changeTracker.Calculate(@event);
            SaveChanges(changes);
        }

        public void Handle(DealAttachmentAddedEvent @event)
        {
            var changeTracker = new DealChangeTracker();
            var changes = changeTracker.Calculate(@event);
            SaveChanges(changes);
        }

        public void Handle(DealStageChangedEvent @event)
        {
            var changeTracker = new DealChangeTracker();
            var changes = changeTracker.Calculate(@event);
            SaveChanges(changes);
        }

        public void Handle(DealDeadEvent @event)
        {
            var changeTracker = new DealChangeTracker();
            var changes = changeTracker.Calculate(@event);
            SaveChanges(changes);
        }

        public void SaveChanges(IEnumerable<Change> changes)
        {
            // The repository, context and unit of work are all disposed when the block ends. The
            // repository is built from the connection named DefaultConnection.
            using (var repository = new ChangeRepository("DefaultConnection"))
            using (var context = repository.CreateContext())
            using (var scope = context.CreateUnitOfWork(IsolationLevel.ReadCommitted))
            {
                foreach (var change in changes)
                {
                    repository.Insert(change, context);
                }
                // Commits once, after every insert has run. If an insert throws, this call is
                // never reached. With no changes, an empty unit is still opened and saved.
                scope.SaveChanges();
            }
        }
    }
}
