/*
 * Deletes a deal after three checks: the deal must exist and pass the DeleteDeal permission check,
 * it must not be executed, and a User-role caller must have created it. The dependent rows are
 * then removed in one ReadCommitted unit of work, children before parents. Option objects are
 * gathered first because option spaces are found by option object id, and option objects by option
 * id. After the save, the removal is logged and a DealDeadEvent is published.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Net.Mail;
using System.Threading.Tasks;
using FastMapper;
using SendGrid.Helpers.Mail;
using Melvanex.Application.Exceptions;
using Melvanex.Application.Security;
using static Melvanex.Application.Security.Activities;
using Melvanex.Domain.Aggregates.AssetAgg;
using Melvanex.Domain.Aggregates.DealAgg;
using Melvanex.Domain.Aggregates.JournalAgg;
using Melvanex.Domain.Aggregates.RoleAgg;
using Melvanex.DataAccess.Base;
using Melvanex.Domain.Events.Deal;
using Melvanex.Domain.Specifications;
using Melvanex.Infrastructure.Messaging;
using Melvanex.Infrastructure.Messaging.Base;

namespace Melvanex.Application.Services.Deal
{
    public partial class DealService : IDealService
    {
        /// <summary>
        /// Removes a deal with its options, spaces, markets, attachments, representatives and
        /// comments in one unit of work. Throws NotFoundException when the id matches no deal, and
        /// BadRequestException when the deal is executed.
        /// </summary>
        public async Task DeleteAsync(int id)
        {
            Logger.Debug($"DealService: Deleting deal by id {id}");

            var deal = await _dealRepository.FindByIdAsync(id);
            if (deal == null) throw new NotFoundException($"Unable to find Deal Id {id}");
            // The permission check runs on the loaded deal, before the stage check and any
            // deletes.
            _securityService.CanDo(DealAgg.DeleteDeal, deal);

            // The stage check comes before any data is touched, so an executed deal is left
            // unchanged.
            if (deal.DealStageId == ExecutedDealStageId)
                throw new BadRequestException("Executed deal can't be deleted");

            // A User may only delete a deal it created, which is proven by a Create change
            // recorded under this user for the deal; without one the call fails as a security
            // error.
            if (_userContext.Role == (int)Roles.User)
            {
                // The lookup is sorted by id and returns null when no matching Create change
                // exists.
                var change = await _changeRepository.FindSingleAsync(
                    ChangeSpecifications.ByUserIdAndEntityIdAndEntityTypeAndChangeType(
                        _userContext.UserId,
                        id,
                        EntityType.Deal,
                        ChangeType.Create),
                    ChangeSpecifications.Sorted.ById());
                if (change == null) throw new AppSecurityException();
            }

            // Each delete below is given this context so that it is saved together by the
            // SaveChanges call at the end.
            using (var context = _dealRepository.CreateContext())
            using (var uow = context.CreateUnitOfWork(IsolationLevel.ReadCommitted))
            {
                await _dealMarketRepository.DeleteAsync(DealMarketSpecifications.ByDealId(id), context);
                // Options are read before they are deleted because their ids are needed to find
                // and remove their objects.
                var dealOptions = await _dealOptionRepository.FindAsync(DealOptionSpecifications.ByDealId(id),
                    DealOptionSpecifications.Sorted.ById());             
                // This collects every option object of the deal into one list. For example, 2
                // options with 3 objects each give 6 entries.
                var optionObjects = new List<DealOptionObject>();

                foreach (var dealOption in dealOptions)
                {
                    var dealOptionObjects =
                        await _dealOptionObjectRepository.FindAsync(DealOptionObjectSpecifications.ByDealOptionId(dealOption.Id),
                            DealOptionObjectSpecifications.Sorted.ById());
                    optionObjects.AddRange(dealOptionObjects);
                }

                // Spaces are removed before their option objects. With the 6 objects above, this
                // makes 6 space deletes and then 2 object deletes.
                foreach (var optionObject in optionObjects)
                {
                    await _dealOptionSpaceRepository.DeleteAsync(
                        DealOptionSpaceSpecifications.ByDealOptionObjectId(optionObject.Id), context);
                }

                foreach (var dealOption in dealOptions)
                {
                    await _dealOptionObjectRepository.DeleteAsync(
                        DealOptionObjectSpecifications.ByDealOptionId(dealOption.Id), context);
                }

                // Options go only after all their objects and spaces are gone.
                await _dealOptionRepository.DeleteAsync(DealOptionSpecifications.ByDealId(id), context);
                await _dealSpaceTypeRepository.DeleteAsync(DealSpaceTypeSpecifications.ByDealId(id), context);
                await _dealAttachmentRepository.DeleteAsync(DealAttachmentSpecifications.ByDealId(id), context);
                await _dealRepresentativeRepository.DeleteAsync(DealRepresentativeSpecifications.ByDealId(id), context);
                await _dealCommentRepository.DeleteAsync(DealCommentSpecifications.ByDealId(id), context);
                // The deal itself is removed last. Its specification also filters by the caller's
                // broker id.
                await _dealRepository.DeleteAsync(DealSpecifications.ById(id, _userContext.BrokerId), context);

                // Nothing is saved if any earlier step throws, because this call would not be
                // reached.
                uow.SaveChanges();

                Logger.LogInfo($"DealService: Deal deleted {id}");
                // The event is published only after SaveChanges returns. It carries the deal id
                // and the acting user's id.
                _eventBus.Publish(new DealDeadEvent(id, _userContext.UserId));
            }
        }
    }
}
