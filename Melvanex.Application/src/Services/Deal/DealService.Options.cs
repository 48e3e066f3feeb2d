/*
 * Deletes and replaces the options of a deal, where each option holds asset objects and each
 * object holds spaces. Both methods load the deal scoped to the current broker, reject a missing
 * or dead deal, then run the security check for the activity. All deletes and inserts of one call
 * share a single repository context. A DealOptionsUpdatedEvent for the deal and current user is
 * published only when a delete reported true or a new option was inserted.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using FastMapper;
using Melvanex.Application.DTO.AssetAgg;
using Melvanex.Application.DTO.DealAgg;
using Melvanex.Application.Exceptions;
using Melvanex.Application.Security;
using Melvanex.DataAccess.Repositories.AssetAgg;
using Melvanex.DataAccess.Repositories.DealAgg;
using Melvanex.DataAccess.ServiceAgents.File;
using Melvanex.Domain.Aggregates.DealAgg;
using Melvanex.Domain.Events.Deal;
using Melvanex.Domain.Specifications;
using Melvanex.Infrastructure.Messaging.Base;

namespace Melvanex.Application.Services.Deal
{
    public partial class DealService : IDealService
    {
        public async Task DeleteOption(int id, int dealId)
        {
            Logger.Debug($"DealService: Delete option id {id} of deal id {dealId}");

            // The lookup filters by the current broker id as well, so another broker's deal is
            // reported as not found.
            var deal = await _dealRepository.FindSingleAsync(
                DealSpecifications.ById(dealId, _userContext.BrokerId),
                DealSpecifications.Sorted.ById());

            if (deal == null)
                throw new NotFoundException($"DealService: Unable to find deal Id {dealId}");

            // A set DateDead marks the deal as dead, and its options are then refused any change.
            if (deal.DateDead != null)
                throw new BadRequestException($"Unable to update dead Deal Id {deal.Id}");

            var option = await _dealOptionRepository.GetByIdAsync(id);
            // An option that exists but belongs to a different deal is reported as not found
            // rather than deleted.
            if (option == null || option.DealId != dealId)
                throw new NotFoundException($"DealService: Unable to find option Id {id}");

            // The security check runs only after the deal and option are confirmed to exist.
            _securityService.CanDo(Activities.DealAgg.DeleteOption);

            using (var context = _dealOptionRepository.CreateContext())
            {
                var eventFired = false;

                // Deletes go from the leaves upward: each object's spaces first, then the object,
                // and the option itself last.
                foreach (var optionObject in option.Objects)
                {
                    foreach (var optionObjectSpace in optionObject.Spaces)
                        eventFired = eventFired | await _dealOptionSpaceRepository.DeleteAsync(optionObjectSpace, context);
                    eventFired = eventFired | await _dealOptionObjectRepository.DeleteAsync(optionObject, context);
                }
                // The event is published when any space, object or option delete reported true.
                eventFired = eventFired | await _dealOptionRepository.DeleteAsync(option, context);

                Logger.LogInfo($"DealService: Deal option Id {id} for deal Id {dealId} deleted");

                if (eventFired)
                    _eventBus.Publish(new DealOptionsUpdatedEvent(dealId, _userContext.UserId));
            }
        }

        public async Task<IEnumerable<DealOptionDTO>> UpdateOptions(int dealId, IEnumerable<DealOptionDTO> options)
        {
            Logger.Debug($"DealService: Update option list of deal id {dealId}");

            var deal = await _dealRepository.FindSingleAsync(
                DealSpecifications.ById(dealId, _userContext.BrokerId),
                DealSpecifications.Sorted.ById());

            if (deal == null)
                throw new NotFoundException($"DealService: Unable to find deal Id {dealId}");

            if (deal.DateDead != null)
                throw new BadRequestException($"Unable to update dead Deal Id {deal.Id}");

            // Stored options whose id is absent from the incoming list are removed; for example
            // stored ids 3, 5 and 7 with incoming ids 5 and 0 delete 3 and 7, keep 5, and insert
            // the entry with id 0.
            var deletedOptions = (await _dealOptionRepository.GetByDealIdAsync(dealId)).Where(t => !options.Select(p => p.Id).Contains(t.Id));
            // Only new entries (Id 0 or less) are written below; kept entries stay as stored.
            var newOptions = options.Where(t => t.Id <= 0);

            _securityService.CanDo(Activities.DealAgg.UpdateOptions);

            var eventFired = false;

            using (var context = _dealOptionRepository.CreateContext())
            {
                foreach (var deletedOption in deletedOptions)
                {
                    foreach (var optionObject in deletedOption.Objects)
                    {
                        foreach (var optionObjectSpace in optionObject.Spaces)
                            eventFired = eventFired | await _dealOptionSpaceRepository.DeleteAsync(optionObjectSpace, context);
                        eventFired = eventFired | await _dealOptionObjectRepository.DeleteAsync(optionObject, context);
                    }
                    eventFired = eventFired | await _dealOptionRepository.DeleteAsync(deletedOption, context);
                }
                foreach (var newOption in newOptions)
                {
                    // Insert returns the new key, which is written back into the incoming DTO so
                    // its objects can reference it.
                    newOption.Id = _dealOptionRepository.Insert(new DealOption
                    {
                        DealId = deal.Id
                    }, context);

                    foreach (var optionObject in newOption.Objects)
                    {
                        // The new object id is likewise stored on the DTO so its spaces link to
                        // the right row.
                        optionObject.Id = _dealOptionObjectRepository.Insert(new DealOptionObject
                        {
                            DealOptionId = newOption.Id,
                            AssetObjectId = optionObject.AssetObjectId,
                            IsFullyAssigned = optionObject.IsFullyAssigned
                        }, context);

                        foreach (var space in optionObject.Spaces)
                            space.Id = _dealOptionSpaceRepository.Insert(new DealOptionSpace
                            {
                                DealOptionObjectId = optionObject.Id,
                                SpaceId = space.SpaceId
                            }, context);
                    }
                    // Each inserted option forces the event, whatever the delete results were.
                    eventFired = true;
                }
                if (eventFired)
                    _eventBus.Publish(new DealOptionsUpdatedEvent(dealId, _userContext.UserId));
            }

            Logger.LogInfo($"DealService: Deal options for deal Id {dealId} updated");

            // The result is read again from the repository, so it holds kept options as stored
            // plus the newly inserted ones.
            return _typeAdapter.Create<IEnumerable<DealOption>, IEnumerable<DealOptionDTO>>(
                await _dealOptionRepository.GetByDealIdAsync(dealId));
        }
    }
}
