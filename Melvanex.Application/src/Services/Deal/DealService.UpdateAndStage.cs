/*
 * Updates a deal's details and its market and space-type links, and moves a deal to a new stage.
 * Both methods load the deal, run a security check through _securityService.CanDo, write through
 * repositories that share one context, and then publish an event on _eventBus. UpdateAsync takes a
 * full snapshot before its writes and another after the save, and the event carries both. SetStage
 * keeps the old stage id before overwriting it, so that FillDealsStages and the event can use it.
 */
using System.Linq;
using System.Threading.Tasks;
using Melvanex.Application.DTO.DealAgg;
using Melvanex.Application.Exceptions;
using Melvanex.Application.Security;
using Melvanex.DataAccess.Repositories.DealAgg;
using Melvanex.Domain.Aggregates.DealAgg;
using Melvanex.Domain.Events.Deal;
using Melvanex.Domain.Specifications;
using Melvanex.Infrastructure.Messaging.Base;

namespace Melvanex.Application.Services.Deal
{
    public partial class DealService : IDealService
    {
        public async Task<DealFullDTO> UpdateAsync(UpdateDealDetailsRequest request)
        {
            Logger.Debug($"DealService: Updating deal id {request.Id} {request}");
            var entity = await _dealRepository.FindByIdAsync(request.Id).ConfigureAwait(false);
            // The full snapshot is read for the current user's broker and locale. The null and
            // dead checks run against this snapshot, it drives the link diffs below, and it
            // becomes the "before" side of the change event.
            var fullEntity = await _fullDealRepository.GetAsync(request.Id, _userContext.BrokerId, _userContext.LocaleId).ConfigureAwait(false);
            if (fullEntity == null)
                throw new NotFoundException($"Unable to find Deal Id {request.Id}");
            // Any non-null DateDead marks the deal as dead, and such a deal is rejected before the
            // permission check runs.
            if (fullEntity.DateDead != null)
                throw new BadRequestException($"Unable to update dead Deal Id {request.Id}");
            _securityService.CanDo(Activities.DealAgg.UpdateDeal, fullEntity);
            // Request values are copied onto the loaded entity before it is written, so
            // UpdateAsync below persists them.
            _typeAdapter.Update(request, entity);
            using (var ctx = _dealRepository.CreateContext())
            {
                using (var uw = ctx.CreateUnitOfWork())
                {
                    await _dealRepository.UpdateAsync(entity, ctx).ConfigureAwait(false);

                    // The markets are synced by a set difference. For example, with existing
                    // markets {1,2,3} and a request of {2,4}, markets 1 and 3 are deleted, 4 is
                    // inserted and 2 is left untouched.
                    var preservedMarkets = request.Markets.ToList();
                    var existedMarkets = fullEntity.Markets.Select(x => x.Id).ToList();
                    var forDeleteMarkets = existedMarkets.Where(x => !preservedMarkets.Contains(x)).ToList();
                    foreach (var forDeleteMarket in forDeleteMarkets)
                        await _dealMarketRepository.DeleteAsync(DealMarketSpecifications.ByDealIdAndMarketId(request.Id, forDeleteMarket), ctx).ConfigureAwait(false);
                    foreach (var market in request.Markets)
                    {
                        if (existedMarkets.Contains(market))
                            continue;
                        await _dealMarketRepository.InsertAsync(new DealMarket
                        {
                            DealId = request.Id,
                            MarketId = market
                        }, ctx).ConfigureAwait(false);
                    }

                    // Space types are synced by the same delete-missing, insert-new difference as
                    // markets.
                    var preservedSpaceTypes = request.SpaceTypes.ToList();
                    var existedSpaceTypes = fullEntity.SpaceTypes.Select(x => x.Id).ToList();
                    var forDeleteSpaceTypes = existedSpaceTypes.Where(x => !preservedSpaceTypes.Contains(x)).ToList();
                    foreach (var forDeleteSpaceType in forDeleteSpaceTypes)
                        await _dealSpaceTypeRepository.DeleteAsync(DealSpaceTypeSpecifications.ByDealIdAndSpaceTypeId(request.Id, forDeleteSpaceType), ctx).ConfigureAwait(false);
                    foreach (var spaceType in request.SpaceTypes)
                    {
                        if (existedSpaceTypes.Contains(spaceType))
                            continue;
                        await _dealSpaceTypeRepository.InsertAsync(new DealSpaceType
                        {
                            DealId = request.Id,
                            SpaceTypeId = spaceType
                        }, ctx).ConfigureAwait(false);
                    }

                    // When the client changes, every representative row for the deal is deleted.
                    if (request.ClientId != fullEntity.ClientId)
                    {
                        await _dealRepresentativeRepository.DeleteAsync(DealRepresentativeSpecifications.ByDealId(request.Id), ctx).ConfigureAwait(false);
                    }

                    // The deal update, link deletes and inserts all share ctx and are saved
                    // together here.
                    uw.SaveChanges();
                    Logger.LogInfo($"DealService: Deal updated {request.Id}");
                }
            }

            // The deal is re-read after the save, so both the event and the returned DTO reflect
            // the stored state.
            var updatedFullEntity = await _fullDealRepository.GetAsync(request.Id, _userContext.BrokerId, _userContext.LocaleId).ConfigureAwait(false);
            _eventBus.Publish(new DealChangedEvent(fullEntity, updatedFullEntity, _userContext.UserId));
            return _typeAdapter.Create<FullDeal, DealFullDTO>(updatedFullEntity);
        }

        public async Task SetStage(int dealId, int stageId)
        {
            Logger.Debug($"DealService: setting stage {stageId} to deal id {dealId}");
            var entity = await _dealRepository.FindByIdAsync(dealId).ConfigureAwait(false);
            if (entity == null)
                throw new NotFoundException($"Unable to find Deal Id {dealId}");
            _securityService.CanDo(Activities.DealAgg.SetStage, entity);
            // Any locale row with this id is enough to show that the stage exists.
            var dealStageLocales = await _dealStageLocaleRepository.FindAsync(DealStageLocaleSpecifications.ById(stageId), DealStageLocaleSpecifications.Sorted.ById()).ConfigureAwait(false);
            if (!dealStageLocales.Any())
                throw new NotFoundException($"Unable to find Stage Id {stageId}");
            // Any stage-information row already held for the deal is deleted in the same context
            // below.
            var entityInfo = await _dealStageInformationRepository.FindSingleAsync(DealDeadStageInformationSpecifications.ByDealId(entity.Id), DealDeadStageInformationSpecifications.Sorted.ById()).ConfigureAwait(false);
            // The old stage is captured before the overwrite. For example, moving a deal from
            // stage 2 to 5 passes (DealStages)2 to FillDealsStages and publishes the pair (2, 5).
            var prevStageId = entity.DealStageId;
            entity.DealStageId = stageId;
            FillDealsStages(entity, (DealStages)prevStageId);
            using (var ctx = _dealRepository.CreateContext())
            {
                if (entityInfo != null)
                    await _dealStageInformationRepository.DeleteAsync(entityInfo, ctx).ConfigureAwait(false);
                await _dealRepository.UpdateAsync(entity, ctx).ConfigureAwait(false);
                _eventBus.Publish(new DealStageChangedEvent(prevStageId, entity.DealStageId, dealId, _userContext.UserId));
            }
        }
    }
}
