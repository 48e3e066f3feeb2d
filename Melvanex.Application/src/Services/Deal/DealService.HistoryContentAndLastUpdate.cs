/*
 * Turns recorded deal changes into localized history text, and picks the latest activity to show
 * on a deal search result. CalculateContentItem chooses a format template by change type, or by
 * property name and change kind. It fills the template with values decoded from the change's JSON
 * or tick strings, turning ids into localized names through the stage, space type and master
 * contract services in the current user's locale. The SetLastUpdate overloads load or adapt a
 * deal's latest change and comment, compare them, and store the newer one as the item's
 * LastUpdate. When the change wins, its text comes from BuildHistoryRecord.
 */
using FastMapper;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Threading.Tasks;
using Melvanex.Application.Context;
using Melvanex.Application.DTO.AttachmentTypeAgg;
using Melvanex.Application.DTO.ClientAgg;
using Melvanex.Application.DTO.DealAgg;
using Melvanex.Application.DTO.SpaceAgg;
using Melvanex.Application.DTO.UserAgg;
using Melvanex.Application.Services.Client;
using Melvanex.Application.Services.DealStage;
using Melvanex.Application.Services.Market;
using Melvanex.Application.Services.MasterContract;
using Melvanex.Application.Services.Space;
using Melvanex.Application.Services.SpaceType;
using Melvanex.Application.Services.User;
using Melvanex.Application.TypeAdapter;
using Melvanex.Domain.Aggregates.AttachmentTypeAgg;
using Melvanex.Domain.Aggregates.ClientAgg;
using Melvanex.Domain.Aggregates.DealAgg;
using Melvanex.Domain.Aggregates.SpaceAgg;
using Melvanex.Domain.Aggregates.UserAgg;
using System.Data;
using Melvanex.DataAccess.Repositories.JournalAgg;
using Melvanex.DataAccess.Repositories.DealAgg;
using Melvanex.Domain.Aggregates.JournalAgg;

namespace Melvanex.Application.Services.Deal
{
    public partial class DealService : IDealService
    {

        #region History

        /// <summary>
        /// Builds the display text for one modification. The text comes from contents for
        /// whole-change events, or from propertyContents keyed by property name and kind when a
        /// property changed. Lookups resolve ids to localized names and are awaited one after
        /// another.
        /// </summary>
        private async Task<string> CalculateContentItem(
            IReadOnlyDictionary<ChangeType, string> contents,
            Modification modification,
            IReadOnlyDictionary<Tuple<string, PropertyChangeType>, string> propertyContents)
        {
            // The template is read before the switch, so a change type missing from contents
            // throws KeyNotFoundException even for cases that never use it, including the
            // unsupported default.
            var content = contents[modification.ChangeType];

            // Declared dynamic so the parsed JObject's typeId and fileName can be read as members
            // in the attachment cases.
            dynamic attachment;

            switch (modification.ChangeType)
            {
                // These change types carry no values to insert, so their template is returned
                // unchanged.
                case ChangeType.EventModified:
                case ChangeType.StageRevert:
                case ChangeType.CommentAdded:
                case ChangeType.CommentRemoved:
                {
                    return content;
                }
                // The general template read above is not used here; each known property brings its
                // own template from propertyContents.
                case ChangeType.PropertyModified:
                {
                    switch (modification.PropertyName)
                    {
                        // Id changes yield empty text; the readable change is reported by the
                        // matching name property, such as ClientName or LeadUserDisplayName.
                        case "ClientId":
                        {
                            return string.Empty;
                        }
                        case "ClientName":
                        {
                            return string.Format(
                                propertyContents[new Tuple<string, PropertyChangeType>("ClientName", PropertyChangeType.Updated)],
                                modification.OldValue,
                                modification.NewValue);
                        }
                        case "LeadUserId":
                        {
                            return string.Empty;
                        }
                        case "LeadUserDisplayName":
                        {
                            // Picks Removed when only the old value exists, Added when only the
                            // new one exists, and Updated otherwise, which includes the case where
                            // both are null.
                            if (modification.NewValue == null && modification.OldValue != null)
                            {
                                return string.Format(
                                    propertyContents[new Tuple<string, PropertyChangeType>("LeadUserDisplayName", PropertyChangeType.Removed)],
                                    modification.OldValue);
                            }

                            if (modification.OldValue == null && modification.NewValue != null)
                            {
                                return string.Format(
                                    propertyContents[new Tuple<string, PropertyChangeType>("LeadUserDisplayName", PropertyChangeType.Added)],
                                    modification.NewValue);
                            }

                            return string.Format(
                                propertyContents[new Tuple<string, PropertyChangeType>("LeadUserDisplayName", PropertyChangeType.Updated)],
                                modification.OldValue,
                                modification.NewValue);
                        }
                        case "StartDate":
                        {
                            // Both values are stored as tick counts and rebuilt as UTC dates, then
                            // shown in the current culture's short date format. long.Parse throws
                            // if a value is null or not numeric.
                            return string.Format(
                                propertyContents[new Tuple<string, PropertyChangeType>("StartDate", PropertyChangeType.Updated)],
                                new DateTime(long.Parse(modification.OldValue), DateTimeKind.Utc).ToShortDateString(),
                                new DateTime(long.Parse(modification.NewValue), DateTimeKind.Utc).ToShortDateString());
                        }
                        case "SpaceTypes":
                        {
                            // Each side is a JSON array of space types whose Id fields are looked
                            // up one by one, so this case makes one service call per element on
                            // each side.
                            return string.Format(
                                propertyContents[new Tuple<string, PropertyChangeType>("SpaceTypes", PropertyChangeType.Updated)],
                                await BuildSpaceTypes(modification.OldValue),
                                await BuildSpaceTypes(modification.NewValue));
                        }
                        case "Markets":
                        {
                            // Market names are taken straight from the stored JSON, so unlike
                            // space types no lookup is needed.
                            return string.Format(
                                propertyContents[new Tuple<string, PropertyChangeType>("Markets", PropertyChangeType.Updated)],
                                BuildMarkets(modification.OldValue),
                                BuildMarkets(modification.NewValue));
                        }
                        case PropertyRentableArea:
                        {
                            return string.Format(
                                propertyContents[new Tuple<string, PropertyChangeType>(PropertyRentableArea, PropertyChangeType.Updated)],
                                BuildRentableArea(modification.OldValue),
                                BuildRentableArea(modification.NewValue));
                        }
                        // An unrecognized property returns the MissingDescription text instead of
                        // throwing, unlike an unknown change type below.
                        default:
                        {
                            return MissingDescription;
                        }
                    }
                }
                case ChangeType.AttachmentAdded:
                {
                    // NewValue holds a JSON object with typeId and fileName; the type id is
                    // resolved to a label in the user's locale and placed before the file name in
                    // the template.
                    attachment = JObject.Parse(modification.NewValue);

                    var attachmentType = await _masterContractService.GetAttachmentTypeLocalization(
                        (int)attachment.typeId,
                        _userContext.LocaleId);

                    return string.Format(
                        content,
                        attachmentType.Value,
                        attachment.fileName);
                }
                case ChangeType.AttachmentRemoved:
                {
                    // Same steps as the added case, reading the same NewValue field.
                    attachment = JObject.Parse(modification.NewValue);

                    var attachmentType = await _masterContractService.GetAttachmentTypeLocalization(
                        (int)attachment.typeId,
                        _userContext.LocaleId);

                    return string.Format(
                        content,
                        attachmentType.Value,
                        attachment.fileName);
                }
                case ChangeType.StageModified:
                {
                    // Old and new values are stage ids as integer strings; each is resolved to its
                    // localized stage name in turn.
                    var oldStage = await _dealStageService.GetLocalizedDealStage(int.Parse(modification.OldValue), _userContext.LocaleId);
                    var oldValue = oldStage.Name;
                    var newStage = await _dealStageService.GetLocalizedDealStage(int.Parse(modification.NewValue), _userContext.LocaleId);
                    var newValue = newStage.Name;

                    return string.Format(
                        content,
                        oldValue,
                        newValue);
                }
                default:
                    throw new NotSupportedException("Not supported change type");
            }
        }

        /// <summary>
        /// Joins the localized text of each space type in the JSON array, in array order, with
        /// ListSeparator. An empty array gives an empty string.
        /// </summary>
        private async Task<string> BuildSpaceTypes(string spaceTypesJson)
        {
            var arr = (JArray)JsonConvert.DeserializeObject(spaceTypesJson);
            var sb = new StringBuilder();

            foreach (var elem in arr.AsJEnumerable())
            {
                var spaceType = await _spaceTypeService.GetLocalizedSpaceTypeAsync(elem["Id"].Value<int>(), _userContext.LocaleId);
                var text = spaceType.Text;

                // The separator goes before every element except the first, so no separator leads
                // or trails.
                if (sb.Length > 0)
                {
                    sb.Append(ListSeparator);
                }
                sb.Append(text);
            }

            return sb.ToString();
        }

        /// <summary>
        /// Joins each element's Name from the markets JSON array with ListSeparator; for example,
        /// names A and B give A, then the separator, then B.
        /// </summary>
        private static string BuildMarkets(string marketsJson)
        {
            var arr = (JArray)JsonConvert.DeserializeObject(marketsJson);
            return string.Join(ListSeparator, arr.Select(elem => elem["Name"].Value<string>()));
        }

        private static string BuildRentableArea(string rentableAreaJson)
        {
            var rentableArea = JObject.Parse(rentableAreaJson);
            // A discrete area wins when it is not null. Otherwise a range is formed from min and
            // max, so min 100 and max 200 with a null discrete value give "100-200".
            return rentableArea["RentableAreaDiscrete"].Value<string>() ?? $"{rentableArea["RentableAreaMin"].Value<string>()}-{rentableArea["RentableAreaMax"].Value<string>()}";
        }

        #endregion

        #region Deal search

        /// <summary>
        /// Writes the timestamp, or null, to the deal field for the given stage. Stages not listed
        /// leave the deal unchanged.
        /// </summary>
        private void SetDealStageDate(Domain.Aggregates.DealAgg.Deal deal, DealStages dealStage, DateTime? value)
        {
            switch (dealStage)
            {
                case DealStages.Inquiry:
                    deal.LastSetInquiryStageAt = value;
                    break;
                case DealStages.Viewing:
                    deal.LastSetViewingStageAt = value;
                    break;
                case DealStages.Negotiation:
                    deal.LastSetNegotiatingStageAt = value;
                    break;
                case DealStages.UnderOffer:
                    deal.LastSetUnderOfferStageAt = value;
                    break;
                case DealStages.Completion:
                    deal.LastSetExecutedStageAt = value;
                    break;
                default:
                    return;
            }
        }

        /// <summary>
        /// Adapts a search-index change into a MultiChange with exactly one modification built from
        /// the same item, so it can go through the shared comparison below.
        /// </summary>
        private async Task SetLastUpdate(
            DealSearchItemDTO item,
            ChangeSearchItem dealLastChange,
            DealCommentSearchItem lastComment)
        {
            var lastChange = dealLastChange == null
                                    ? null
                                    : _typeAdapter.Create<ChangeSearchItem, MultiChange>(dealLastChange);
            if (lastChange != null)
            {
                lastChange.Modifications = new List<Modification>();
                lastChange.Modifications.Add(_typeAdapter.Create<ChangeSearchItem, Modification>(dealLastChange));
            }

            // A comment whose text is null counts as no comment, so the change alone can decide
            // the last update.
            if (lastComment?.Text == null)
            {
                lastComment = null;
            }

            await SetLastUpdate(item, lastChange, lastComment);
        }

        /// <summary>
        /// Loads the latest comment and the latest deal change from their repositories by deal id,
        /// then applies the shared comparison.
        /// </summary>
        private async Task SetLastUpdate(DealSearchItemDTO item)
        {
            var lastComment = await _dealCommentRepository.FindLastForDealAsync(item.Id);
            var lastChange = await _multiChangeRepository.FindLastAsync(item.Id, EntityType.Deal);

            await SetLastUpdate(item, lastChange, lastComment);
        }

        /// <summary>
        /// Sets item.LastUpdate from whichever of the comment and the change is newer. When both
        /// are null, LastUpdate is not assigned.
        /// </summary>
        private async Task SetLastUpdate(
            DealSearchItemDTO item,
            MultiChange lastChange,
            DealCommentSearchItem lastComment)
        {
            if (lastComment == null)
            {
                if (lastChange != null)
                {
                    var historyDto = await BuildHistoryRecord(lastChange, _userContext.LocaleId);
                    item.LastUpdate = _typeAdapter.Create<DealHistoryDTO, DealLastUpdateDTO>(historyDto);
                }
                return;
            }

            if (lastChange == null)
            {
                item.LastUpdate = _typeAdapter.Create<DealCommentSearchItem, DealLastUpdateDTO>(lastComment);
                return;
            }

            // The comment wins only when strictly later; on an equal timestamp the change is used
            // and its history text is built.
            if (lastComment.CreatedAt > lastChange.Timestamp)
            {
                item.LastUpdate = _typeAdapter.Create<DealCommentSearchItem, DealLastUpdateDTO>(lastComment);
            }
            else
            {
                var historyDto = await BuildHistoryRecord(lastChange, _userContext.LocaleId);
                item.LastUpdate = _typeAdapter.Create<DealHistoryDTO, DealLastUpdateDTO>(historyDto);
            }
        }

        #endregion

    }
}
