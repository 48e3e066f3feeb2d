/*
 * Application service for deals: the constructor stores its repositories and services and reads
 * the attachment blob container name from app settings, and each public method then logs, loads
 * what it needs, checks a permission through the security service and reads or changes deal data.
 * Deal lookups here go through a specification that also takes the current user's broker id, so a
 * deal of another broker is reported as not found. Reads map domain objects to DTOs through the
 * type adapter. Option and representative changes are made by separate repository calls that take
 * no shared context.
 */
using System;
using System.Collections.Generic;
using System.Configuration;
using System.Linq;
using System.Threading.Tasks;
using Melvanex.Application.DTO.AttachmentTypeAgg;
using Melvanex.Application.DTO.DealAgg;
using Melvanex.Application.DTO.ExecutedDealAgg;
using Melvanex.Application.DTO.SpaceAgg;
using Melvanex.Application.Exceptions;
using Melvanex.Application.Security;
using Melvanex.Application.Context;
using Melvanex.Application.Services.DealStage;
using Melvanex.Application.Services.MasterContract;
using Melvanex.Application.Services.SpaceType;
using Melvanex.Application.TypeAdapter;
using Melvanex.Domain;
using Melvanex.Domain.Aggregates.DealAgg;

using Melvanex.Domain.Specifications;
using Melvanex.DataAccess.Repositories.DealAgg;
using Melvanex.DataAccess.Repositories.RepresentativeAgg;
using Melvanex.DataAccess.Repositories.ClientAgg;
using Melvanex.DataAccess.Repositories.JournalAgg;
using Melvanex.DataAccess.Repositories.ExecutedDealAgg;
using Melvanex.DataAccess.Repositories.SpaceAgg;

using Melvanex.Domain.Events;
using Melvanex.Infrastructure.Messaging.Base;
using Melvanex.Infrastructure.Logging.Base;

using Melvanex.DataAccess.ServiceAgents;
using Melvanex.DataAccess.ServiceAgents.File;
using Melvanex.Domain.Aggregates.AttachmentTypeAgg;
using Melvanex.Domain.Aggregates.ExecutedDealAgg;
using Melvanex.Domain.Aggregates.JournalAgg;
using Melvanex.Domain.Aggregates.SpaceAgg;

namespace Melvanex.Application.Services.Deal
{
    public partial class DealService : IDealService
    {
        private const string ListSeparator = ", ";
        private const string StatementSeparator = ". ";
        private const string MissingDescription = "<<Missing description>>";
        private const string PropertyRentableArea = "RentableArea";

        private readonly ISecurityService _securityService;
        private readonly IDealRepository _dealRepository;
        private readonly IDealMarketRepository _dealMarketRepository;
        private readonly IDealSpaceTypeRepository _dealSpaceTypeRepository;
        private readonly IDealOptionRepository _dealOptionRepository;
        private readonly IDealOptionObjectRepository _dealOptionObjectRepository;
        private readonly IDealOptionSpaceRepository _dealOptionSpaceRepository;
        private readonly IDealAttachmentRepository _dealAttachmentRepository;
        private readonly IDealStageLocaleRepository _dealStageLocaleRepository;
        private readonly IDealDeadStageInformationRepository _dealStageInformationRepository;
        private readonly IClientRepository _clientRepository;
        private readonly IAzureBlobStorageServiceAgent _blobStorageAgent;
        private readonly IRepresentativeRepository _representativeRepository;
        private readonly IDealRepresentativeRepository _dealRepresentativeRepository;
        private readonly IFullDealRepository _fullDealRepository;
        private readonly DataAccess.Repositories.AttachmentTypeAgg.IAttachmentTypeLocaleRepository _attachmentTypeRepository;
        private readonly IMultiChangeRepository _multiChangeRepository;
        private readonly IChangeRepository _changeRepository;
        private readonly IDealCommentRepository _dealCommentRepository;

        private readonly IDealStatsRepository _dealStatsRepository;
        private readonly DataAccess.Repositories.AssetAgg.IAssetStatisticsRepository _assetStatisticsRepository;
        private readonly IMasterContractService _masterContractService;
        private readonly IDealStageService _dealStageService;
        private readonly ISpaceTypeService _spaceTypeService;
        /// <summary>
        /// Supplies the BrokerId and LocaleId used to scope queries and the localized rows they
        /// return.
        /// </summary>
        private readonly IUserContext<int> _userContext;

        private readonly ITypeAdapter _typeAdapter;
        private readonly IEventBus _eventBus;
        private readonly IExecutedMasterContractRepository _executedMasterContractRepository;
        private readonly IFullSpaceRepository _fullSpaceRepository;

        /// <summary>
        /// Container that holds deal attachment blobs; GetDocument pairs it with each attachment's
        /// stored Url to read the file.
        /// </summary>
        private readonly string _dealAttachmentsBlobContainerName;

        public DealService(ISecurityService securityService,
            IUserContext<int> userContext,
            IDealRepository dealRepository,
            IDealMarketRepository dealMarketRepository,
            IDealSpaceTypeRepository dealSpaceTypeRepository,
            IDealOptionRepository dealOptionRepository,
            IDealOptionObjectRepository dealOptionObjectRepository,
            IDealOptionSpaceRepository dealOptionSpaceRepository,
            IDealAttachmentRepository dealAttachmentRepository,
            IDealStageLocaleRepository dealStageLocaleRepository,
            IDealDeadStageInformationRepository dealStageInformationRepository,
            IClientRepository clientRepository,
            IAzureBlobStorageServiceAgent blobStorageAgent,
            IRepresentativeRepository representativeRepository,
            IDealRepresentativeRepository dealRepresentativeRepository,
            IFullDealRepository fullDealRepository,
            DataAccess.Repositories.AttachmentTypeAgg.IAttachmentTypeLocaleRepository attachmentTypeRepository,
            IMultiChangeRepository multiChangeRepository,
            IChangeRepository changeRepository,
            IDealCommentRepository dealCommentRepository,
            IDealStatsRepository dealStatsRepository,
            DataAccess.Repositories.AssetAgg.IAssetStatisticsRepository assetStatisticsRepository,
            IMasterContractService masterContractService,
            IDealStageService dealStageService,
            ISpaceTypeService spaceTypeService,
            ITypeAdapter typeAdapter,
            IEventBus eventBus,
            IExecutedMasterContractRepository executedMasterContractRepository,
            IFullSpaceRepository fullSpaceRepository)
        {
            _securityService = securityService;
            _userContext = userContext;
            _dealRepository = dealRepository;
            _dealMarketRepository = dealMarketRepository;
            _dealSpaceTypeRepository = dealSpaceTypeRepository;
            _dealOptionRepository = dealOptionRepository;
            _dealOptionObjectRepository = dealOptionObjectRepository;
            _dealOptionSpaceRepository = dealOptionSpaceRepository;
            _dealAttachmentRepository = dealAttachmentRepository;
            _dealStageLocaleRepository = dealStageLocaleRepository;
            _dealStageInformationRepository = dealStageInformationRepository;
            _clientRepository = clientRepository;
            _blobStorageAgent = blobStorageAgent;
            _representativeRepository = representativeRepository;
            _dealRepresentativeRepository = dealRepresentativeRepository;
            _fullDealRepository = fullDealRepository;
            _attachmentTypeRepository = attachmentTypeRepository;
            _multiChangeRepository = multiChangeRepository;
            _changeRepository = changeRepository;
            _dealCommentRepository = dealCommentRepository;
            _dealStatsRepository = dealStatsRepository;
            _assetStatisticsRepository = assetStatisticsRepository;
            _masterContractService = masterContractService;
            _typeAdapter = typeAdapter;
            _eventBus = eventBus;
            _dealStageService = dealStageService;
            _spaceTypeService = spaceTypeService;
            _executedMasterContractRepository = executedMasterContractRepository;
            // Read once, when the service is built; ConfigurationManager.AppSettings gives null if
            // the key is absent, and that null is then what GetDocument passes to the blob agent.
            _dealAttachmentsBlobContainerName = ConfigurationManager.AppSettings["DealAttachmentsBlobContainerName"];
            _fullSpaceRepository = fullSpaceRepository;
        }

        /// <summary>
        /// Returns one page of deals for the criteria, each with its client name, space type ids
        /// and last-update information.
        /// </summary>
        public async Task<DealSearchResponse> FindByCriteria(DealSearchCriteriaDTO criteria)
        {
            Logger.Debug("DealService: Finding deals by criteria async");

            // This permission check takes no entity and runs before any query, so a caller without
            // it gets no data.
            _securityService.CanDo(Activities.DealAgg.ListDeals);
            var brokerId = _userContext.BrokerId;

            // Null and empty Stages both end up as null here, so the repository receives the same
            // value for both.
            int[] stages = null;
            if (criteria.Stages != null && criteria.Stages.Length > 0)
            {
                // Each stage enum is passed as its underlying int; for example, two selected
                // stages become an int array of their two values.
                stages = criteria.Stages.Select(s => (int)s).ToArray();
            }

            var deals = (await _dealRepository.FindByCriteria(brokerId,
                stages,
                criteria.SpaceTypes,
                criteria.Industries,
                criteria.AreaFrom,
                criteria.AreaTo,
                criteria.AssetIds,
                criteria.Cities,
                criteria.Markets,
                criteria.LeadUsers,
                criteria.DealTypes,
                criteria.SortBy,
                criteria.SortDirection,
                criteria.PageNumber,
                criteria.PageSize,
                _userContext.LocaleId,
                criteria.IsDead)).ToList();

            // Space types for every deal on the page are fetched in one call by id and then split
            // per deal in memory below.
            var spaceTypes = (await _dealRepository.GetSpaceTypesByDealIds(deals.Select(d => d.Id).ToArray())).ToList();

            var resultItems = new List<DealSearchItemDTO>();
            foreach (var d in deals)
            {
                var item = _typeAdapter.Create<Domain.Aggregates.DealAgg.Deal, DealSearchItemDTO>(d);
                // Relies on the repository returning each deal with its Client loaded.
                item.ClientName = d.Client.Name;
                // Where and Select are lazy, so this is a query over the spaceTypes list that runs
                // each time SpaceTypeIds is enumerated, not a stored copy.
                item.SpaceTypeIds = spaceTypes
                    .Where(t => t.DealId == item.Id)
                    .Select(t => t.SpaceTypeId);
                // Items are completed one after another, since each SetLastUpdate call is awaited
                // before the next deal is mapped.
                await SetLastUpdate(item, d.LastChange, d.LastComment);
                resultItems.Add(item);
            }

            // Only Items is set on the response.
            return new DealSearchResponse {Items = resultItems};
        }

        /// <summary>
        /// Returns the full view of a deal scoped to the caller's broker and locale, and for deals
        /// at the master contract stage adds the executed master contract with its contracts and
        /// their spaces.
        /// </summary>
        public async Task<DealFullDTO> GetFullAsync(int id)
        {
            Logger.Debug($"DealService: Getting full deal by id {id}");

            var deal = await _fullDealRepository.GetAsync(id, brokerId: _userContext.BrokerId, localeId: _userContext.LocaleId);

            // The permission check needs the loaded deal, so it follows the read rather than
            // preceding it.
            _securityService.CanDo(Activities.DealAgg.ReadDeal, deal);

            var result = _typeAdapter.Create<FullDeal, DealFullDTO>(deal);

            // Any other stage returns the mapped DTO with no executed master contract lookup.
            if (deal.DealStageId == (int) DealStageType.MasterContract)
            {
                // Looked up by the mapped DTO's Id; a null result leaves ExecutedMasterContract as
                // the mapper produced it.
                var executedMastercontract = await _executedMasterContractRepository.GetByDealId(result.Id);

                if (executedMastercontract != null)
                {
                    result.ExecutedMasterContract = _typeAdapter.Create<ExecutedMasterContract, ExecutedMasterContractDTO>(executedMastercontract);
                    // When the contract list is null or empty, no contracts are mapped and no
                    // spaces are loaded.
                    if (executedMastercontract.Contracts != null && executedMastercontract.Contracts.Any())
                    {
                        result.ExecutedMasterContract.Contracts = _typeAdapter.Create<IEnumerable<ExecutedContract>, IEnumerable<ExecutedContractDTO>>(executedMastercontract.Contracts);
                        // Space ids are collected from the mapped contracts so all spaces load in
                        // one GetFullByIds call.
                        var spaceIds = result.ExecutedMasterContract.Contracts.Select(t => t.SpaceId).ToArray();
                        var spaces = await _fullSpaceRepository.GetFullByIds(spaceIds);
                        foreach (var space in spaces)
                        {
                            // Each returned space is set on the first contract with that SpaceId;
                            // a contract whose space was not returned keeps Space unset.
                            var contract =
                                result.ExecutedMasterContract.Contracts.Where(c => c.SpaceId == space.Id)
                                    .FirstOrDefault();
                            if (contract != null)
                                contract.Space = _typeAdapter.Create<FullSpace, FullSpaceDTO>(space);
                        }
                    }
                }
            }

            return result;
        }

        /// <summary>
        /// Deletes one option of a deal together with its object and space rows, after checking the
        /// deal exists for the broker and the caller may delete options.
        /// </summary>
        public async Task RemoveOption(int id, int dealId)
        {
            Logger.Debug($"DealService: Deleting option {id}");

            var deal = await _dealRepository.FindSingleAsync(DealSpecifications.ById(dealId, _userContext.BrokerId),
                DealSpecifications.Sorted.ById());
            if (deal == null)
            {
                throw new NotFoundException($"Unable to find deal Id {dealId}");
            }

            _securityService.CanDo(Activities.DealAgg.DeleteOption, deal);

            var option = await _dealOptionRepository.FindSingleAsync(DealOptionSpecifications.ById(id),
                DealOptionSpecifications.Sorted.ById(true));
            // An option that exists but belongs to a different deal is reported as not found, the
            // same as a missing one.
            if (option == null || option.DealId != dealId)
            {
                throw new NotFoundException($"Unable to find option Id {id}");
            }

            // The option's object rows and space rows are removed first, and the option row itself
            // is removed last.
            await _dealOptionObjectRepository.RemoveByOptionIdAsync(option.Id);
            await _dealOptionSpaceRepository.RemoveByOptionIdAsync(option.Id);
            await _dealOptionRepository.RemoveByIdAsync(id);
        }

        /// <summary>
        /// Returns the attachment types localized for the caller's locale.
        /// </summary>
        public async Task<IEnumerable<AttachmentTypeDTO>> GetAttachmentTypeLocalizations()
        {
            Logger.Debug($"DealService: Getting all localized attachment types.");

            var items = await _attachmentTypeRepository.FindAsync(AttachmentTypeSpecifications.ByLocaleId(_userContext.LocaleId),
                AttachmentTypeSpecifications.Sorted.ByLocaleId(true));

            // The mapping is deferred: Select runs the type adapter only when the caller
            // enumerates the result.
            return items.Select(t => _typeAdapter.Create<AttachmentTypeLocale, AttachmentTypeDTO>(t));
        }

        /// <summary>
        /// Streams one deal attachment from blob storage, returning it under the file name and
        /// content type saved with the attachment.
        /// </summary>
        public async Task<DocumentFile> GetDocument(int dealId, int attachmentId)
        {
            Logger.Debug($"DealService: Getting deal {dealId} attachment async");

            var deal = await _dealRepository.FindSingleAsync(DealSpecifications.ById(dealId, _userContext.BrokerId),
                DealSpecifications.Sorted.ById(true));

            if (deal == null)
            {
                throw new NotFoundException($"DealService: Unable to find deal Id {dealId}");
            }

            // The attachment must match both its own id and the deal id, so an attachment of
            // another deal is not found here.
            var attachment =
                await _dealAttachmentRepository.FindSingleAsync(
                    DealAttachmentSpecifications.ByIdAndDealId(attachmentId, dealId),
                    DealAttachmentSpecifications.Sorted.ByUploadDate(true));

            if (attachment == null)
            {
                throw new NotFoundException($"Unable to find deal attachment Id {attachmentId}");
            }

            // The permission check runs after both lookups, so a missing deal or attachment is
            // reported as not found before permission is tested.
            _securityService.CanDo(Activities.DealAgg.ReadDeal, deal);

            var file = await _blobStorageAgent.ReadDocumentAsync(_dealAttachmentsBlobContainerName, attachment.Url);

            // Name and type come from the attachment row, replacing whatever the blob agent set on
            // the file.
            file.OriginalFileName = attachment.FileName;
            file.ContentType = attachment.FileType;

            return file;
        }

        /// <summary>
        /// Links a representative to the deal as the only link for that representative's type. For
        /// example, if representative 5 of type A is linked and representative 7 of type A is
        /// given, the type lookup finds and removes the link to 5 and a link to 7 is saved.
        /// </summary>
        public async Task ReplaceContact(int dealId, int representativeId)
        {
            Logger.Debug($"DealService: Adding brokerServiceAgreementRepresentative {representativeId} to deal {dealId}");

            var deal = await _dealRepository.FindSingleAsync(DealSpecifications.ById(dealId, _userContext.BrokerId),
                DealSpecifications.Sorted.ById());
            if (deal == null)
            {
                throw new NotFoundException($"Unable to find deal Id {dealId}");
            }

            _securityService.CanDo(Activities.DealAgg.UpdateDeal, deal);

            var representatives = await _representativeRepository.FindAsync(RepresentativeSpecifications.ById(new[] { representativeId }),
                DealRepresentativeSpecifications.Sorted.ById());

            // Only the first match is used; an empty result means the representative id does not
            // exist.
            var representative = representatives.FirstOrDefault();
            if (representative == null)
            {
                throw new NotFoundException($"Unable to find brokerServiceAgreementRepresentative Id {representativeId}");
            }

            // An existing link between this deal and this representative is removed first, so the
            // save below does not add a second one.
            var brokerServiceAgreementRepresentative = await _dealRepresentativeRepository.FindSingleAsync(
                DealRepresentativeSpecifications.ByDealIdAndRepresentativeId(dealId, representativeId),
                DealRepresentativeSpecifications.Sorted.ByRepresentativeId());

            if (brokerServiceAgreementRepresentative != null)
            {
                Logger.Debug($"DealService: Removing existing brokerServiceAgreementRepresentative association with deal {dealId}");
                await _dealRepresentativeRepository.RemoveAsync(brokerServiceAgreementRepresentative);
            }

            // Looks up a link of the same representative type on this deal; the type comes from
            // the representative record, not from the caller.
            var dealRepresentative = await this._dealRepresentativeRepository.FindSingleAsync(
                    DealRepresentativeSpecifications.ByDealIdAndRepresentativeType(dealId,
                        (int)representative.Type), DealRepresentativeSpecifications.Sorted.ByDealId());

            //remove old 
            if (dealRepresentative != null)
            {
                Logger.Debug($"DealService: Removing existing brokerServiceAgreementRepresentative association with deal");
                await _dealRepresentativeRepository.RemoveAsync(dealRepresentative);
            }

            //add DealRepresentative
            await _dealRepresentativeRepository.SaveAsync(
                new DealRepresentative() {DealId = deal.Id, RepresentativeTypeId = (int) representative.Type, RepresentativeId = representativeId});
        }

        /// <summary>
        /// Removes one representative link from a deal; the caller needs the update-deal
        /// permission, and a representative not linked to this deal gives NotFound.
        /// </summary>
        public async Task RemoveLinkedContact(int dealId, int representativeId)
        {
            Logger.Debug($"DealService: Removing brokerServiceAgreementRepresentative {representativeId} from deal {dealId}");

            var deal = await _dealRepository.FindSingleAsync(DealSpecifications.ById(dealId, _userContext.BrokerId),
                DealSpecifications.Sorted.ById());
            if (deal == null)
            {
                throw new NotFoundException($"Unable to find deal Id {dealId}");
            }

            _securityService.CanDo(Activities.DealAgg.UpdateDeal, deal);

            var dealRepresentative = await _dealRepresentativeRepository.FindSingleAsync(
                    DealRepresentativeSpecifications.ByDealIdAndRepresentativeId(dealId, representativeId),
                    DealRepresentativeSpecifications.Sorted.ByDealId());

            if (dealRepresentative == null)
            {
                throw new NotFoundException($"Unable to find brokerServiceAgemrentRepresentative Id {representativeId} for deal {dealId}");
            }

            // Only the link row is removed; the representative record is not touched here.
            await _dealRepresentativeRepository.RemoveAsync(dealRepresentative);
        }
    }
}
