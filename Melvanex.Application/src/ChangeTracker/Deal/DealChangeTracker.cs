/*
 * Turns deal domain events into lists of Change records for the journal. Each Calculate overload
 * builds a DealChangeBuilder stamped with the current UTC time, the event's user and the deal id.
 * It then calls NewChange with the change type, a field name, the new value and the old value, in
 * that order. The changed-deal overload compares two snapshots field by field, and each other
 * overload returns exactly one record for its event. The class has no fields, so nothing carries
 * over between calls.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Melvanex.Domain.Aggregates.DealAgg;
using Melvanex.Domain.Aggregates.JournalAgg;
using Melvanex.Domain.Events.Deal;
using Newtonsoft.Json;
using Melvanex.Domain.Aggregates.SpaceAgg;

namespace Melvanex.Application.ChangeTracker.Deal
{
    public class DealChangeTracker: IDealChangeTracker
    {
        /// <summary>
        /// Returns an empty list when Current is null. With no Original the deal counts as created.
        /// Otherwise each differing field group adds one or two entries, always in the order
        /// client, lead user, space types, start date, markets, stage, rentable area.
        /// </summary>
        public IEnumerable<Change> Calculate(DealChangedEvent evt)
        {           
            var changes = new List<Change>();
            var date = DateTime.UtcNow;

            if (evt.Current != null)
            {
                // One builder serves the whole call, so every Change produced here shares the same
                // timestamp, user and deal id taken from Current.
                var builder = new DealChangeBuilder(date, evt.UserId, EntityType.Deal, evt.Current.Id);

                // For a creation, the whole Current deal is serialized to JSON as the new value,
                // with no field name and no old value.
                if (evt.Original == null)//new instance
                {
                    var change = builder.NewChange(ChangeType.New, null,
                        JsonConvert.SerializeObject(evt.Current),
                        null);
                    changes.Add(change);
                }
                else//sync
                {                
                    // A client change always emits two records, ClientId then ClientName, even if
                    // the names match. The lead user block below follows the same pattern.
                    if (evt.Current.ClientId != evt.Original.ClientId)
                    {
                        changes.Add(builder.NewChange(ChangeType.Update, nameof(evt.Current.ClientId), evt.Current.ClientId.ToString(), evt.Original.ClientId.ToString()));
                        changes.Add(builder.NewChange(ChangeType.Update, nameof(evt.Current.ClientName),
                            evt.Current.ClientName, evt.Original.ClientName));
                    }
                    if (evt.Current.LeadUserId != evt.Original.LeadUserId)
                    {
                        changes.Add(builder.NewChange(ChangeType.Update, nameof(evt.Current.LeadUserId),
                            evt.Current.LeadUserId.ToString(), evt.Original.LeadUserId.ToString()));
                        changes.Add(builder.NewChange(ChangeType.Update, nameof(evt.Current.LeadUserDisplayName),
                            evt.Current.LeadUserDisplayName, evt.Original.LeadUserDisplayName));
                    }

                    // Space types are compared as sets of ids, so order and duplicates are
                    // ignored: current ids 1,2 against original 2,1,1 count as equal and add
                    // nothing. When the sets differ, both full collections are serialized, not
                    // just their ids.
                    var currentSpaceTypeIds = new HashSet<int>(evt.Current.SpaceTypes.Select(elem => elem.Id));
                    var originalSpaceTypeIds = evt.Original.SpaceTypes.Select(elem => elem.Id);
                    if (!currentSpaceTypeIds.SetEquals(originalSpaceTypeIds))
                    {
                        changes.Add(builder.NewChange(ChangeType.Update, "SpaceTypes", JsonConvert.SerializeObject(evt.Current.SpaceTypes), JsonConvert.SerializeObject(evt.Original.SpaceTypes)));
                    }

                    // The start date is recorded as its Ticks value turned into a string, not as
                    // formatted date text.
                    if (evt.Current.StartDate != evt.Original.StartDate)
                    {
                        changes.Add(builder.NewChange(ChangeType.Update, nameof(evt.Current.StartDate),
                            evt.Current.StartDate.Ticks.ToString(), evt.Original.StartDate.Ticks.ToString()));
                    }

                    // Markets use the same id-set comparison as space types, and also record both
                    // full collections.
                    var currentMarketIds = new HashSet<int>(evt.Current.Markets.Select(elem => elem.Id));
                    var originalMarketIds = evt.Original.Markets.Select(elem => elem.Id);
                    if (!currentMarketIds.SetEquals(originalMarketIds))
                    {
                        changes.Add(builder.NewChange(ChangeType.Update, "Markets", JsonConvert.SerializeObject(evt.Current.Markets),
                            JsonConvert.SerializeObject(evt.Original.Markets)));
                    }

                    if (evt.Current.DealStageId != evt.Original.DealStageId)
                    {
                        changes.Add(builder.NewChange(ChangeType.Update, nameof(evt.Current.DealStageId),
                            evt.Current.DealStageId.ToString(), evt.Original.DealStageId.ToString()));
                    }

                    // The three rentable area fields form one group, so a difference in any of
                    // them yields a single RentableArea change. Each value is a JSON object keyed
                    // by the property names, such as
                    // {"RentableAreaDiscrete":…,"RentableAreaMax":…,"RentableAreaMin":…}.
                    if (evt.Current.RentableAreaDiscrete != evt.Original.RentableAreaDiscrete ||
                        evt.Current.RentableAreaMax != evt.Original.RentableAreaMax ||
                        evt.Current.RentableAreaMin != evt.Original.RentableAreaMin)
                    {
                        changes.Add(builder.NewChange(ChangeType.Update,
                            "RentableArea",
                            JsonConvert.SerializeObject(new
                            {
                                evt.Current.RentableAreaDiscrete,
                                evt.Current.RentableAreaMax,
                                evt.Current.RentableAreaMin
                            }),
                            JsonConvert.SerializeObject(new
                            {
                                evt.Original.RentableAreaDiscrete,
                                evt.Original.RentableAreaMax,
                                evt.Original.RentableAreaMin
                            })));
                    }
                }
            }

            return changes;
        }

        /// <summary>
        /// Records only that the deal's contacts were updated. The change type carries the whole
        /// message, with no field name or values.
        /// </summary>
        public IEnumerable<Change> Calculate(DealContactsUpdatedEvent evt)
        {
            var changes = new List<Change>();
            var date = DateTime.UtcNow;
            var builder = new DealChangeBuilder(date, evt.UserId, EntityType.Deal, evt.DealId);

            var change = builder.NewChange(ChangeType.UpdateDealContact, null,
                null,
                null);
            changes.Add(change);

            return changes;
        }

        /// <summary>
        /// Same shape as the contacts overload, using ChangeType.UpdateDealObject.
        /// </summary>
        public IEnumerable<Change> Calculate(DealOptionsUpdatedEvent evt)
        {
            var changes = new List<Change>();
            var date = DateTime.UtcNow;
            var builder = new DealChangeBuilder(date, evt.UserId, EntityType.Deal, evt.DealId);

            var change = builder.NewChange(ChangeType.UpdateDealObject, null,
                null,
                null);
            changes.Add(change);

            return changes;
        }

        /// <summary>
        /// The new value is a JSON object with lower-case keys typeId and fileName taken from the
        /// event, and there is no old value.
        /// </summary>
        public IEnumerable<Change> Calculate(DealAttachmentAddedEvent evt)
        {
            var changes = new List<Change>();
            var date = DateTime.UtcNow;
            var builder = new DealChangeBuilder(date, evt.UserId, EntityType.Deal, evt.DealId);

            var change = builder.NewChange(ChangeType.AddAttachment, null,
                JsonConvert.SerializeObject(new
                    {
                        typeId = evt.AttachmentTypeId,
                        fileName = evt.FileName
                    }),
                null);
            changes.Add(change);

            return changes;
        }

        /// <summary>
        /// A stage move has its own change type but reuses the field name DealStageId. The current
        /// stage id is the new value and the original stage id is the old value.
        /// </summary>
        public IEnumerable<Change> Calculate(DealStageChangedEvent evt)
        {
            var changes = new List<Change>();
            var date = DateTime.UtcNow;
            var builder = new DealChangeBuilder(date, evt.UserId, EntityType.Deal, evt.DealId);

            var change = builder.NewChange(ChangeType.DealStageChanged, "DealStageId", evt.CurrentStageId.ToString(),evt.OriginalStageId.ToString());
            changes.Add(change);

            return changes;
        }

        public IEnumerable<Change> Calculate(DealDeadEvent evt)
        {
            var changes = new List<Change>();
            var date = DateTime.UtcNow;
            var builder = new DealChangeBuilder(date, evt.UserId, EntityType.Deal, evt.DealId);

            // The new value reads DateTime.UtcNow again rather than using the builder's date, and
            // ToString formats it with the current culture. The old value is an empty string
            // rather than null.
            var change = builder.NewChange(ChangeType.DealMarkedDead, "DateDead", DateTime.UtcNow.ToString(), "");
            changes.Add(change);

            return changes;
        }
    }
}
