/*
 * Serves a deal's change history and the deal dashboard statistics, and back-fills stage
 * timestamps when a deal changes stage. Each public query logs, checks a permission through
 * _securityService.CanDo, and then reads repositories scoped to _userContext.BrokerId. Results are
 * mapped to DTOs through _typeAdapter. History rows, from stored changes or from recent-deal rows,
 * all go through BuildHistoryRecord, which joins GetContent and GetActionType. Both of those pick
 * German texts only for the German locale and English texts for any other locale.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Threading.Tasks;
using FastMapper;
using Melvanex.Application.DTO.DealAgg;
using Melvanex.Application.DTO.UserAgg;
using Melvanex.Application.Exceptions;
using Melvanex.Application.Security;
using static Melvanex.Application.Security.Activities;
using Melvanex.Application.TypeAdapter;
using Melvanex.DataAccess.Repositories.AssetAgg;
using Melvanex.DataAccess.Repositories.DealAgg;
using Melvanex.DataAccess.Repositories.JournalAgg;
using Melvanex.DataAccess.Repositories.UserAgg;
using Melvanex.Domain.Aggregates.ClientAgg;
using Melvanex.Domain.Aggregates.DealAgg;
using Melvanex.Domain.Aggregates.JournalAgg;
using Melvanex.Domain.Aggregates.LocaleAgg;
using Melvanex.Domain.Aggregates.UserAgg;
using Melvanex.Infrastructure.Logging.Base;
using Melvanex.Application.Context;

namespace Melvanex.Application.Services.Deal
{
    using User = Melvanex.Domain.Aggregates.UserAgg.User;

    public partial class DealService : IDealService
    {
        /// <summary>
        /// Builds one history record per stored change of the deal, in the order the repository
        /// returns them.
        /// </summary>
        public async Task<IEnumerable<DealHistoryDTO>> GetHistoryAsync(int dealId)
        {
            Logger.Debug($"DealService: Getting log records for deal id {dealId}");

            var deal = await _dealRepository.FindByIdAsync(dealId);

            if (deal == null)
            {
                throw new NotFoundException($"Unable to find Deal Id {dealId}");
            }

            // The permission check takes the loaded deal, so an unknown id raises
            // NotFoundException before any permission is checked.
            _securityService.CanDo(DealAgg.ReadDeal, deal);

            var changes = await _multiChangeRepository.FindAsync(dealId, EntityType.Deal);

            var result = new List<DealHistoryDTO>();

            foreach (var change in changes)
            {
                // Each record is awaited in turn, so records are built one after another and keep
                // the repository's order.
                result.Add(await BuildHistoryRecord(change, _userContext.LocaleId));
            }

            return result;
        }

        /// <summary>
        /// Returns six monthly snapshots counting deals that were in the viewing phase on the first
        /// day of each month. The asset objects of those deals are attached to each snapshot.
        /// </summary>
        public async Task<DealsViewingStatsDTO> GetDealsViewingStats(int[] marketIds, string[] cities, int[] assetIds)
        {
            Logger.Debug("DealService: Getting deals viewing stats");

            _securityService.CanDo(DealAgg.GetDealViewingStats);

            var dealsPure = await _dealRepository.GetDealsInViewingStageStats(marketIds, cities, assetIds, _userContext.BrokerId);

            // Reuses the result if it is already a list. Otherwise it is materialised once,
            // because it is enumerated again for every month.
            var deals = dealsPure as IList<Domain.Aggregates.DealAgg.Deal> ?? dealsPure.ToList();
            
            // Starts at the first day of the current UTC month. Each loop pass then moves back one
            // month, so the six snapshots are the first days of this month and the five before it.
            var currentDate = new DateTime(DateTime.UtcNow.Year, DateTime.UtcNow.Month, 1);

            const int monthCount = 6;
            var viewPerMonths = new List<DealsViewingStatsItemDTO>();

            var assetObjectsPure = await _dealRepository.GetAssetObjectsWithinDeals(_userContext.BrokerId, deals.Select(d => d.Id).ToArray());

            var assetObjectsAll = assetObjectsPure as IList<DealsViewingStatsAssetObjectItem> ?? assetObjectsPure.ToList();

            for (int i = 0; i < monthCount; i++)
            {
                // A deal counts for a month start in two cases. It is still in ViewingArranged and
                // entered viewing on or before that day. Or it is at or past ViewingArranged,
                // entered viewing on or before that day, and reached negotiating on or after it.
                var dealIdsinTimePeriod = deals.Where(d => (d.DealStageId == (int)DealStages.ViewingArranged && d.LastSetViewingStageAt <= currentDate) ||
                (d.DealStageId >= (int)DealStages.ViewingArranged && d.LastSetViewingStageAt <= currentDate && d.LastSetNegotiatingStageAt >= currentDate)).Select(d => d.Id).ToList();

                // Asset objects are loaded once for all candidate deals and filtered here to the
                // deals counted for this month.
                viewPerMonths.Add(new DealsViewingStatsItemDTO
                {
                    TimeStamp = currentDate,
                    DealCount = dealIdsinTimePeriod.Count(),
                    AssetObjects = _typeAdapter.Create<IEnumerable<DealsViewingStatsAssetObjectItem>, IEnumerable<DealsViewingStatsAssetObjectItemDTO>>(assetObjectsAll.Where(a => dealIdsinTimePeriod.Contains(a.DealId))).ToList()
                });

                currentDate = currentDate.AddMonths(-1);
            }

            // Snapshots are built newest first, so they are re-sorted oldest first before
            // returning.
            return new DealsViewingStatsDTO
            {
                Items = viewPerMonths.OrderBy(t => t.TimeStamp)
            };


        }

        /// <summary>
        /// Maps the repository's stage statistics for the broker. It then replaces Total with a DTO
        /// that carries only the broker's total rentable area, taken from the asset statistics
        /// repository with a null first argument.
        /// </summary>
        public async Task<DealsStagesStatsDTO> GetDealStagesStats(int[] assetIds, int[] marketIds, string[] cities)
        {
            Logger.Debug("DealService: getting deals stages stats");

            _securityService.CanDo(DealAgg.GetDealStageStats);

            var stats = await _dealStatsRepository.GetDealStagesStats(assetIds, marketIds, cities, _userContext.BrokerId);

            var result = _typeAdapter.Create<DealsStagesStats, DealsStagesStatsDTO>(stats);

            var fullStats = new DealsStageStatsDTO {Area = (await _assetStatisticsRepository.GetExtendedAsync(null, _userContext.BrokerId)).TotalRentableArea};

            result.Total = fullStats;

            return result;
        }

        public async Task<IEnumerable<DealSearchItemDTO>> GetTopDeals(IList<DealStages> dealStages)
        {
            Logger.Debug($"DealService: getting top deals of stages {string.Join(";", dealStages)}");
            
            _securityService.CanDo(DealAgg.GetDealTopsStats);

            // The top deals are filtered by the given stages and scoped to the broker and locale.
            var dealsPure = await _dealStatsRepository.GetTopDeals(dealStages, _userContext.BrokerId, _userContext.LocaleId);

            var deals = dealsPure.ToList();

            var dtos = _typeAdapter.Create<IEnumerable<Domain.Aggregates.DealAgg.Deal>, IEnumerable<DealSearchItemDTO>>(deals).ToList();

            // Space types for all returned deals are fetched in one call and matched to each DTO
            // by DealId below.
            var spaceTypePure = await _dealRepository.GetSpaceTypesByDealIds(deals.Select(d => d.Id).ToArray());

            var spaceTypes = spaceTypePure.ToList();

            foreach (var dto in dtos)
            {
                // This assigns a deferred query over the already-loaded list, so it is evaluated
                // whenever SpaceTypeIds is enumerated.
                dto.SpaceTypeIds = spaceTypes.Where(t => t.DealId == dto.Id).Select(t => t.SpaceTypeId);

                // Each DTO's last-update data is filled in turn, one await per deal.
                await SetLastUpdate(dto);
            }

            return dtos;
        }

        /// <summary>
        /// Each recent-deal row is wrapped in a MultiChange, so it is formatted by the same
        /// BuildHistoryRecord used for full deal history.
        /// </summary>
        public async Task<IEnumerable<RecentDealItemDTO>> GetRecentDeals()
        {
            Logger.Debug("DealService: getting recent deals");

            _securityService.CanDo(DealAgg.ListDeals);

            var dealsPure = await _dealStatsRepository.GetRecentDeals(_userContext.BrokerId);

            var deals = dealsPure.ToList();

            var dtos = new List<RecentDealItemDTO>();

            foreach (var recentDeal in deals)
            {
                var dto = new RecentDealItemDTO
                {
                    History = await
                        BuildHistoryRecord(
                            new MultiChange
                            {
                                CorrelationId = recentDeal.CorrelationId,
                                EntityId = recentDeal.Id,
                                EntityType = EntityType.Deal,
                                Modifications = recentDeal.Modifications,
                                Timestamp = recentDeal.Timestamp,
                                UserId = recentDeal.UserId,
                                UserName = recentDeal.UserName
                            },_userContext.LocaleId),
                    Id = recentDeal.Id,
                    ClientName = recentDeal.ClientName
                };
                dtos.Add(dto);
            }

            return dtos;
        }

        public async Task<IEnumerable<DealActivitiesStatsItemDTO>> GetActivityStats()
        {
            Logger.Debug("DealService: getting activity stats");

            _securityService.CanDo(DealAgg.GetActivityStats);

            var statsPure = await _dealStatsRepository.GetActivitiesStats(_userContext.BrokerId);

            // Maps the broker's activity statistics rows straight to DTOs without further
            // processing.
            return _typeAdapter.Create<IEnumerable<DealActivitiesStatsItem>, IEnumerable<DealActivitiesStatsItemDTO>>(statsPure);
        }

        public async Task<IEnumerable<UserDTO>> GetDealLeadUsers()
        {
            Logger.Debug("DealService: getting lead user list");

            _securityService.CanDo(DealAgg.GetLeadUsers);

            var usersPure = await _dealRepository.GetDealLeadUsers(_userContext.BrokerId);
            // Lead users come from deals of the current broker and are mapped to user DTOs
            // unchanged.
            return _typeAdapter.Create<IEnumerable<User>, IEnumerable<UserDTO>>(usersPure);
        }

        /// <summary>
        /// The record combines the change's timestamp and user name with localized content and a
        /// localized action label.
        /// </summary>
        public async Task<DealHistoryDTO> BuildHistoryRecord(MultiChange change, int localeId)
        {
            var record = new DealHistoryDTO
            {
                Timestamp = change.Timestamp,
                UserName = change.UserName,
                Content = await GetContent(change, localeId)
            };

            record.Action = GetActionType(change, localeId);

            return record;
        }

        private static string GetActionType(MultiChange change, int localeId)
        {
            // The set removes duplicate change types, so each action label appears once even when
            // several modifications share a type.
            var changeTypes = new HashSet<ChangeType>(change.Modifications.Select(elem => elem.ChangeType));

            var sb = new StringBuilder();

            foreach (var ct in changeTypes)
            {
                // The separator goes only between labels. Two change types give first label,
                // ListSeparator, second label; one type gives just its label.
                if (sb.Length > 0)
                {
                    sb.Append(ListSeparator);
                }

                if ((Locales)localeId == Locales.German)
                {
                    sb.Append(GermanActions[ct]);
                }
                else
                {
                    sb.Append(EnglishActions[ct]);
                }
            }

            return sb.ToString();
        }

        public async Task<string> GetContent(MultiChange change, int localeId)
        {
            var sb = new StringBuilder();

            // The text tables are chosen once per change rather than once per modification.
            var contents = (Locales)localeId == Locales.German ? GermanContents : EnglishContents;
            var propertyContents = (Locales)localeId == Locales.German ? GermanPropertyContents : EnglishPropertyContents;

            foreach (var modification in change.Modifications)
            {
                var result = await CalculateContentItem(contents, modification, propertyContents);
                // Content items that come back empty or whitespace are skipped, so no stray
                // separators appear. A change with no modifications yields an empty string.
                if (!string.IsNullOrWhiteSpace(result))
                {
                    if (sb.Length > 0)
                    {
                        sb.Append(StatementSeparator);
                    }
                    sb.Append(result);
                }
            }

            return sb.ToString();
        }

        /// <summary>
        /// Sets or clears the stage date fields after a deal moves from originalDealStage to its
        /// current stage, working on the stages' ordered positions.
        /// </summary>
        public void FillDealsStages(Domain.Aggregates.DealAgg.Deal deal, DealStages originalDealStage)
        {
            int originalPosition = 0;
            var currentPosition = 0;

            currentPosition = DealStageToPositionDictionary[(DealStages) deal.DealStageId];

            originalPosition = DealStageToPositionDictionary[originalDealStage];

            // The value doubles as the direction flag and the timestamp. It holds the local time
            // when moving forward or staying put, and null when moving back.
            var forwardMovement = currentPosition >= originalPosition ? DateTime.Now : (DateTime?) null;

            if (forwardMovement != null)
            {
                // Skips the original stage itself. Moving from position 2 to 4 stamps positions 3
                // and 4. An unchanged stage stamps nothing.
                originalPosition++;

                while (originalPosition <= currentPosition)
                {
                    var dealStage = PositionToDealStageDictionary[originalPosition];
                    SetDealStageDate(deal, dealStage, forwardMovement);
                    originalPosition++;
                }

                return;
            }

            // Moving back clears every stage from the original position down to the current one
            // inclusive. From 4 to 2, positions 4, 3 and 2 are cleared.
            while (originalPosition >= currentPosition)
            {
                var dealStage = PositionToDealStageDictionary[originalPosition];
                SetDealStageDate(deal, dealStage, forwardMovement);
                originalPosition--;
            }

            // The current stage was cleared by the loop above, so it is stamped again with the
            // current time.
            SetDealStageDate(deal, PositionToDealStageDictionary[currentPosition], DateTime.Now);
        }

    }
}
