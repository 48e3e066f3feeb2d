using System;
using System.Collections.Generic;
using System.Configuration;
using System.Linq;
using System.Threading.Tasks;
using Melvanex.Application.DTO.AttachmentTypeAgg;
using Melvanex.Application.DTO.DealAgg;
using Melvanex.Application.DTO.ExecutedDealAgg;
using Melvanex.Application.DTO.PropertyTypeAgg;
using Melvanex.Application.DTO.SpaceAgg;
using Melvanex.Application.DTO.SpaceTypeAgg;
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
using Melvanex.Infrastructure.CSharpExtensions;
using Melvanex.Infrastructure.Enums;
using Melvanex.DataAccess.Repositories.DealAgg;
using Melvanex.DataAccess.Repositories.RepresentativeAgg;
using Melvanex.DataAccess.Repositories.ClientAgg;
using Melvanex.DataAccess.Repositories.PropertyTypeAgg;
using Melvanex.DataAccess.Repositories.JournalAgg;
using Melvanex.DataAccess.Repositories.ExecutedDealAgg;
using Melvanex.DataAccess.Repositories.SpaceAgg;
using Melvanex.Domain.Specifications.DealAgg;

using Melvanex.Domain.Exceptions;
using Melvanex.Domain.Events;
using Melvanex.Domain.Specifications.SpaceAgg;
using Melvanex.Infrastructure.Messaging.Base;
using Melvanex.Infrastructure.Logging.Base;

using Melvanex.DataAccess.ServiceAgents;
using Melvanex.DataAccess.ServiceAgents.File;
using Melvanex.DataAccess.Specifications.LanguageAgg;
using Melvanex.Domain.Aggregates.AttachmentTypeAgg;
using Melvanex.Domain.Aggregates.ExecutedDealAgg;
using Melvanex.Domain.Aggregates.JournalAgg;
using Melvanex.Domain.Aggregates.SpaceAgg;
using Melvanex.Domain.Events.DealAgg;
using Melvanex.Domain.Events.DealAgg.Arguments;
using Melvanex.Domain.Specifications.AttachmentTypeAgg;
using Melvanex.Domain.Specifications.ClientAgg;
using Melvanex.Domain.Specifications.DealRepresentative;
using Melvanex.Domain.Specifications.ExecutedDealAgg;
using Melvanex.Domain.Specifications.JournalSpecifications;
using Melvanex.Domain.Specifications.NotificationAgg;
using Melvanex.Domain.Specifications.RepresentativeAgg;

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
        private readonly IUserContext<int> _userContext;

        private readonly ITypeAdapter _typeAdapter;
        private readonly IEventBus _eventBus;
        private readonly IExecutedMasterContractRepository _executedMasterContractRepository;
        private readonly IFullSpaceRepository _fullSpaceRepository;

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
            _dealAttachmentsBlobContainerName = ConfigurationManager.AppSettings["DealAttachmentsBlobContainerName"];
            _fullSpaceRepository = fullSpaceRepository;
        }

        public async Task<DealDTO> CreateAsync(CreateDealRequest request)
        {
            Logger.Debug($"DealService: Creating deal async {request.ToJson()}");
            _securityService.CanDo(Activities.DealAgg.CreateDeal);

            var client = await _clientRepository.FindSingleAsync(ClientSpecifications.ById(request.ClientId, _userContext.BrokerId),
                ClientSpecifications.Sorted.ById());
            if (client == null)
            {
                throw new NotFoundException($"DealService: Unable to find client Id {request.ClientId}");
            }

            //send object to domain service for validations and default values
            //business rule: default PricingType and PricingPeriod
            //at this moment when service object is send,
            //it has one nested object: Deal object --> has pricingStructure object
            //those default values are later mapped to sub object in da layer DealRepositoryDapper.
            var serviceObj = new DealService_CreateDeal();

            var serviceObjParams = new CreateDealServiceParameters(serviceObj);

            // pass values in request object for validation and business rules
            // load deal prop and stuff then you can construct our new object with all properties
            // after domain object construction you can validate your businness rules
            serviceObj.ProcessDeal(serviceObjParams, request);

            // after that you have really new object creation and that step is new deal object to repository
            var deal = new Domain.Aggregates.DealAgg.Deal(
                request.Name,
                client,
                DateTimeExtension.SqlMinValue());
            
          
            await _dealRepository.SaveAsync(deal);

            //update market
            if (request.MarketIds != null && request.MarketIds.Length > 0)
            {
                await _dealMarketRepository.AddAsync(deal.Id, request.MarketIds);
            }

            //update space types
            if (request.SpaceTypeIds != null && request.SpaceTypeIds.Length > 0)
            {
                await _dealSpaceTypeRepository.AddAsync(deal.Id, request.SpaceTypeIds);
            }

            //update options
            if (request.Options != null && request.Options.Count() > 0)
            {
                foreach (var option in request.Options)
                {
                    await UpdateOption(deal.Id, option);
                }
            }

            return _typeAdapter.Create<Domain.Aggregates.DealAgg.Deal, DealDTO>(deal);
        }

        public async Task<DealSearchResponse> FindByCriteria(DealSearchCriteriaDTO criteria)
        {
            Logger.Debug("DealService: Finding deals by criteria async");

            _securityService.CanDo(Activities.DealAgg.ListDeals);
            var brokerId = _userContext.BrokerId;

            int[] stages = null;
            if (criteria.Stages != null && criteria.Stages.Length > 0)
            {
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

            var spaceTypes = (await _dealRepository.GetSpaceTypesByDealIds(deals.Select(d => d.Id).ToArray())).ToList();

            var resultItems = new List<DealSearchItemDTO>();
            foreach (var d in deals)
            {
                var item = _typeAdapter.Create<Domain.Aggregates.DealAgg.Deal, DealSearchItemDTO>(d);
                item.ClientName = d.Client.Name;
                item.SpaceTypeIds = spaceTypes
                    .Where(t => t.DealId == item.Id)
                    .Select(t => t.SpaceTypeId);
                await SetLastUpdate(item, d.LastChange, d.LastComment);
                resultItems.Add(item);
            }

            return new DealSearchResponse {Items = resultItems};
        }

        public async Task<DealFullDTO> GetFullAsync(int id)
        {
            Logger.Debug($"DealService: Getting full deal by id {id}");

            var deal = await _fullDealRepository.GetAsync(id, brokerId: _userContext.BrokerId, localeId: _userContext.LocaleId);

            _securityService.CanDo(Activities.DealAgg.ReadDeal, deal);

            var result = _typeAdapter.Create<FullDeal, DealFullDTO>(deal);

            if (deal.DealStageId == (int) DealStageType.MasterContract)
            {
                var executedMastercontract = await _executedMasterContractRepository.GetByDealId(result.Id);

                if (executedMastercontract != null)
                {
                    result.ExecutedMasterContract = _typeAdapter.Create<ExecutedMasterContract, ExecutedMasterContractDTO>(executedMastercontract);
                    if (executedMastercontract.Contracts != null && executedMastercontract.Contracts.Any())
                    {
                        result.ExecutedMasterContract.Contracts = _typeAdapter.Create<IEnumerable<ExecutedContract>, IEnumerable<ExecutedContractDTO>>(executedMastercontract.Contracts);
                        var spaceIds = result.ExecutedMasterContract.Contracts.Select(t => t.SpaceId).ToArray();
                        var spaces = await _fullSpaceRepository.GetFullByIds(spaceIds);
                        foreach (var space in spaces)
                        {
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

        public async Task DeleteOption(int id, int dealId)
        {
            Logger.Debug($"DealService: Deleting option {id}");

            var option = await _dealOptionRepository.FindSingleAsync(DealOptionSpecifications.ById(id),
                DealOptionSpecifications.Sorted.ById(true));
            if (option == null)
            {
                throw new NotFoundException($"Unable to find option Id {id}");
            }

            await _dealOptionObjectRepository.RemoveByOptionIdAsync(option.Id);
            await _dealOptionSpaceRepository.RemoveByOptionIdAsync(option.Id);
            await _dealOptionRepository.RemoveByIdAsync(id);
        }

        public async Task<IEnumerable<DealOptionDTO>> UpdateOptions(int dealId, IEnumerable<DealOptionDTO> options)
        {
            Logger.Debug("DealService: Updating option");

            if (options != null)
            {
                //update exisiting
                var result = new List<DealOptionDTO>();
                foreach (var option in options)
                {
                    result.Add(await UpdateOption(dealId, option));
                }

                //remove those missing in provided list
                var optionIds = options.Where(l => l.Id != 0).Select(l => l.Id).ToArray();
                var dbDealOptions = await _dealOptionRepository.FindAsync(DealOptionSpecifications.ByDealId(dealId),
                    DealOptionSpecifications.Sorted.ByNumber());
                foreach (var dbOption in dbDealOptions)
                {
                    if (optionIds.Length <= 0 || !optionIds.Contains(dbOption.Id))
                    {
                        await DeleteOption(dbOption.Id, dealId);
                    }
                }

                return result;
            }

            return new List<DealOptionDTO>();
        }

        public async Task<IEnumerable<AttachmentTypeDTO>> GetAttachmentTypeLocalizations()
        {
            Logger.Debug($"DealService: Getting all localized attachment types.");

            var items = await _attachmentTypeRepository.FindAsync(AttachmentTypeSpecifications.ByLocaleId(_userContext.LocaleId),
                AttachmentTypeSpecifications.Sorted.ByLocaleId(true));

            return items.Select(t => _typeAdapter.Create<AttachmentTypeLocale, AttachmentTypeDTO>(t));
        }

        public async Task<DocumentFile> GetDocument(int dealId, int attachmentId)
        {
            Logger.Debug($"DealService: Getting deal {dealId} attachment async");

            var deal = await _dealRepository.FindSingleAsync(DealSpecifications.ById(dealId, _userContext.BrokerId),
                DealSpecifications.Sorted.ById(true));

            if (deal == null)
            {
                throw new NotFoundException($"DealService: Unable to find deal Id {dealId}");
            }

            var attachment =
                await _dealAttachmentRepository.FindSingleAsync(
                    DealAttachmentSpecifications.ByIdAndDealId(attachmentId, dealId),
                    DealAttachmentSpecifications.Sorted.ByUploadDate(true));

            if (attachment == null)
            {
                throw new NotFoundException($"Unable to find deal attachment Id {attachmentId}");
            }

            _securityService.CanDo(Activities.DealAgg.ReadDeal, deal);

            var file = await _blobStorageAgent.ReadDocumentAsync(_dealAttachmentsBlobContainerName, attachment.Url);

            file.OriginalFileName = attachment.FileName;
            file.ContentType = attachment.FileType;

            return file;
        }

        public async Task<DealAttachmentDTO> UploadDocument(int dealId, int documentTypeId,
            DocumentFile attachmentFile)
        {
            Logger.Debug($"DealService: Uploading document async.");

            if (attachmentFile == null || string.IsNullOrWhiteSpace(attachmentFile.Base64Data))
            {
                throw new ValidationException("No documents provided with the request");
            }


            var deal = await _dealRepository.FindSingleAsync(DealSpecifications.ById(dealId, _userContext.BrokerId),
                DealSpecifications.Sorted.ById());

            if (deal == null)
            {
                throw new NotFoundException($"Unable to find deal Id {dealId}");
            }

            _securityService.CanDo(Activities.DealAgg.UpdateDeal, deal);


            var attachment =
                await _dealAttachmentRepository.FindSingleAsync(
                    DealAttachmentSpecifications.ByFileName(attachmentFile.FileName),
                    DealAttachmentSpecifications.Sorted.ByFileName(true));

            if (attachment != null && attachment.DealId == dealId && attachment.DocumentTypeId == documentTypeId)
            {
                Logger.Debug(
                    $"DealService: file {attachmentFile.FileName} of document type {documentTypeId} for deal {dealId} already exists as attachment {attachment.Id}.Deleting it.");

                await _dealAttachmentRepository.RemoveAsync(attachment);
            }

            var uri = await _blobStorageAgent.UploadAsync(this._dealAttachmentsBlobContainerName, attachmentFile);

            var parsedUri = new UriBuilder(uri);

            var dto = new DealAttachmentDTO()
            {
                FileName = attachmentFile.FileName,
                Notes = null,
                Url = parsedUri.Path.TrimStart('/'),
                DealId = dealId,
                DocumentTypeId = documentTypeId,
                FileType = attachmentFile.ContentType,
                Size = attachmentFile.ContentLength
            };

            attachment = _typeAdapter.Create<DealAttachment>(dto);

            await _dealAttachmentRepository.SaveAsync(attachment);

            Logger.Debug($"DealService: Uploaded document {dto.FileName} async.");

            dto.Id = attachment.Id;

            return dto;
        }

        public async Task AddContact(int dealId, int representativeId)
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

            var representative = representatives.FirstOrDefault();
            if (representative == null)
            {
                throw new NotFoundException($"Unable to find brokerServiceAgreementRepresentative Id {representativeId}");
            }

            var brokerServiceAgreementRepresentative = await _dealRepresentativeRepository.FindSingleAsync(
                DealRepresentativeSpecifications.ByDealId(dealId),
                DealRepresentativeSpecifications.Sorted.ByRepresentativeId());

            if (brokerServiceAgreementRepresentative != null)
            {
                Logger.Debug($"DealService: Removing existing brokerServiceAgreementRepresentative association with deal {dealId}");
                await _dealRepresentativeRepository.RemoveAsync(brokerServiceAgreementRepresentative);
            }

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

        public async Task RemoveContact(int dealId, int representativeId)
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

            await _dealRepresentativeRepository.RemoveAsync(dealRepresentative);
        }

        public async Task<DealFullDTO> UpdateAsync(UpdateDealDetailsRequest request)
        {
            Logger.Debug($"DealService: Updating deal details async");
            
            var deal = await _fullDealRepository.GetAsync(request.Id, _userContext.BrokerId);
          
            _securityService.CanDo(Activities.DealAgg.UpdateDeal, deal);

            var dealServiceParameters = new DealService_PopulateUpdateParams();
            var dealServiceUpdateParams = await dealServiceParameters.PopulateUpdateAsync(deal, request);

            // Saving updated deal and all it's properties to DB
            await _dealRepository.UpdateAsync(deal);

            // must load everything, because of repository implementation
            var result = await _fullDealRepository.GetAsync(deal.Id, _userContext.BrokerId);
            return _typeAdapter.Create<FullDeal, DealFullDTO>(result);
        }

        public async Task SetStage(int dealId, int stageId)
        {
            Logger.Debug($"DealService: Setting stage async to deal {dealId} with stage id {stageId}");
            var FullDealAggregate = await _fullDealRepository.GetAsync(brokerId: _userContext.BrokerId, id: dealId);
            _securityService.CanDo<Domain.Aggregates.DealAgg.FullDeal>(Activities.DealAgg.UpdateDealStage,
                FullDealAggregate);
            if (FullDealAggregate.DealStageId == (int) DealStageType.Dead)
            {
                throw new InvalidOperationException("Cannot return dead deal into the pipleline");
            }
            var dealStageType = (DealStageType) Enum.Parse(typeof(DealStageType), stageId.ToString());

            await _dealStageService.ToStage(deal: FullDealAggregate, stage: dealStageType);

            await _dealRepository.UpdateAsync(FullDealAggregate);
        }

        public async Task<DealDeadStageInformationDTO> MakeDeadDeal(int dealId, DealDeadStageRequest request)
        {
            Logger.Debug($"DealService: Making a deal async {dealId} dead with stage information");

            var dealAggregate =
                await _fullDealRepository.GetAsync(
                    id: dealId,
                    brokerId: _userContext.BrokerId);
            
            _securityService.CanDo<Domain.Aggregates.DealAgg.FullDeal>(Activities.DealAgg.UpdateDealStage,
               dealAggregate);

            // properties populating
            var dealServiceParameters = new DealService_PopulateDeadDealParams();
            dealServiceParameters.Populate(request);

            // check valiadation on proporties for this kind of service
            var dealService = new DealService_MakeDeadDealDomain();
            dealService.Process(dealServiceParameters);
            
            await _dealStageService.ToDeadStage(deal: dealAggregate, reason: request.DeadReasonType, explanation: request.ExplanationText );

            await _dealRepository.UpdateAsync(dealAggregate);
            
            var deadStagesInformation = await _dealStageInformationRepository.GetDeadStageInformationAsync(dealId);

            return _typeAdapter.Create<Domain.Aggregates.DealAgg.DealDeadStageInformation, DealDeadStageInformationDTO>(deadStagesInformation);
        }
    }
}
