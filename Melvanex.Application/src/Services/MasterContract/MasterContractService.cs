/*
 * Serves master contracts: reads a contract scoped to the current user's broker, manages its
 * attachment files in blob storage, changes its dates, archives and restores it, and builds tenant
 * stats for a search. Most operations follow the same order: load the contract by id, throw
 * NotFoundException when it is absent, check a permission through the security service, then write
 * through a repository context and publish events on the bus. Attachment rows store only the blob
 * url, and the container comes from a setting read once in the constructor. Date changes and
 * restoring share ValidateSpaceVacantStatus, while archiving and restoring also flip the
 * availability of the contract's spaces.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Melvanex.Application.Context;
using Melvanex.Application.DTO.AttachmentTypeAgg;
using Melvanex.Application.DTO.GlobalStatsAgg;
using Melvanex.Application.DTO.MasterContractAgg;
using Melvanex.Application.Exceptions;
using Melvanex.Application.Security;
using ContractActivity = Melvanex.Application.Security.Activities.ContractAgg;
using MasterContractActivity = Melvanex.Application.Security.Activities.MasterContractAgg;
using Melvanex.Application.TypeAdapter;
using Melvanex.DataAccess.Base;
using Melvanex.DataAccess.Repositories.AssetAgg;
using Melvanex.DataAccess.Repositories.AttachmentTypeAgg;
using Melvanex.DataAccess.Repositories.ContractAgg;
using Melvanex.DataAccess.Repositories.MasterContractAgg;
using Melvanex.DataAccess.Repositories.SpaceAgg;
using Melvanex.DataAccess.ServiceAgents;
using Melvanex.DataAccess.ServiceAgents.File;
using Melvanex.Domain.Aggregates.AssetAgg;
using Melvanex.Domain.Aggregates.AttachmentTypeAgg;
using Melvanex.Domain.Aggregates.GlobalStatsAgg;
using Melvanex.Domain.Aggregates.MasterContractAgg;
using Melvanex.Domain.Aggregates.SpaceAgg;
using Melvanex.Domain.Events.Asset;
using Melvanex.Domain.Specifications;
using Melvanex.Infrastructure.Logging.Base;
using Melvanex.Infrastructure.Messaging.Base;
using Melvanex.Domain.Events.Contract;
using Melvanex.Domain.Events.SpaceAvailabilityStats;

namespace Melvanex.Application.Services.MasterContract
{
	using MasterContract = Melvanex.Domain.Aggregates.MasterContractAgg.MasterContract;
	using Space = Melvanex.Domain.Aggregates.SpaceAgg.Space;

	public class MasterContractService : IMasterContractService
	{
		private readonly ISecurityService _securityService;
		private readonly IAssetRepository _assetRepository;
		private readonly IContractRepository _contractRepository;
		private readonly IMasterContractRepository _masterContractRepository;
		private readonly IMasterContractAttachmentRepository _attachmentRepository;
		private readonly IAttachmentTypeLocaleRepository _attachmentTypeRepository;
		private readonly ISpaceRepository _spaceRepository;
		private readonly IUserContext<int> _userContext;
		private readonly IAzureBlobStorageServiceAgent _blobStorageAgent;
		private readonly ITypeAdapter _typeAdapter;
		private readonly IEventBus _eventBus;
		
		/// <summary>
		/// Read once from the "ContractAttachmentsBlobContainerName" app setting and used for every
		/// blob read, store and remove below; a missing key leaves it null.
		/// </summary>
		private readonly string _masterContractAttachmentsBlobContainerName;
		/// <summary>
		/// Static, so one logger is shared by every instance of the service.
		/// </summary>
		private static readonly ILogger Logger = LoggerFactory.CreateLog();
		
		public MasterContractService(ISecurityService securityService, IAssetRepository assetRepository, IContractRepository contractRepository, IMasterContractRepository masterContractRepository, IMasterContractAttachmentRepository attachmentRepository, IAttachmentTypeLocaleRepository attachmentTypeRepository, ISpaceRepository spaceRepository, IUserContext<int> userContext, IAzureBlobStorageServiceAgent blobStorageAgent, ITypeAdapter typeAdapter,IEventBus eventBus)
		{
			_securityService = securityService;
			_assetRepository = assetRepository;
			_contractRepository = contractRepository;
			_masterContractRepository = masterContractRepository;
			_attachmentRepository = attachmentRepository;
			_attachmentTypeRepository = attachmentTypeRepository;
			_userContext = userContext;
			_blobStorageAgent = blobStorageAgent;
			_typeAdapter = typeAdapter;
			_eventBus = eventBus;
			_masterContractAttachmentsBlobContainerName = System.Configuration.ConfigurationManager.AppSettings["ContractAttachmentsBlobContainerName"];
	        _spaceRepository = spaceRepository;
		}
		
        /// <summary>
        /// The lookup filters by the user's broker id, so a contract of another broker comes back
        /// null and ProcessEntity turns it into NotFoundException.
        /// </summary>
        public async Task<MasterContractDTO> GetAsync(int contractId)
		{
			Logger.Debug($"MasterContractService: Getting MasterContrac Id {contractId} async");
			var contract = await _masterContractRepository.FindSingleAsync(MasterContractSpecifications.ById(contractId, _userContext.BrokerId), MasterContractSpecifications.Sorted.ByNumber());
			return ProcessEntity(contract, contractId);
		}
		
		public async Task<IEnumerable<MasterContractAttachmentDTO>> GetAttachments(int masterContractId)
		{
			Logger.Debug($"MasterContractService: Getting master contract {masterContractId} attachment list async");
			// This lookup, like the other attachment methods, uses the id alone without the broker
			// id; access rests on the CanDo call below.
			var contract = await _masterContractRepository.FindSingleAsync(MasterContractSpecifications.ById(masterContractId), MasterContractSpecifications.Sorted.ByNumber());
			if (contract == null)
			{
				throw new NotFoundException($"Unable to find master contract Id {masterContractId}");
			}
			
			_securityService.CanDo(MasterContractActivity.ReadContract, contract);
			var attachments = await _attachmentRepository.FindAsync(MasterContractAttachmentSpecifications.ByMasterContractId(masterContractId));
			var attachmentTypes = await GetAttachmentTypeLocalizations();
			// Each attachment's type name is matched in the user's locale; Single throws
			// InvalidOperationException if that type has no localization, or more than one, in the
			// locale. URL is left empty, and the file itself is fetched through GetDocument.
			// ToList runs the projection once, before the method returns.
			return attachments.Select(at => new MasterContractAttachmentDTO
			{
				Id = at.Id,
				Name = at.FileName,
				Type = attachmentTypes.Single(t => t.Id == at.AttachmentTypeId).Value,
				URL = ""
			}).ToList();
		}

		public async Task<DocumentFile> GetDocument(int masterContractId, int attachmentId)
		{
			Logger.Debug($"MasterContractService: Getting master contract {masterContractId} attachment async");
			var masterContract = await _masterContractRepository.FindSingleAsync(MasterContractSpecifications.ById(masterContractId), MasterContractSpecifications.Sorted.ByNumber());
			if (masterContract == null)
			{
				throw new NotFoundException($"Unable to find master contract Id {masterContractId}");
			}

			// Matching on both ids keeps an attachment that belongs to another master contract
			// from being returned.
			var attachment = await _attachmentRepository.FindSingleAsync(MasterContractAttachmentSpecifications.ByIdAndMasterContractId(attachmentId, masterContractId), MasterContractAttachmentSpecifications.Sorted.ByUploadDate());
			if (attachment == null)
			{
				throw new NotFoundException($"Unable to find master contract attachment Id {attachmentId}");
			}

			// The permission is checked only after both lookups, so a missing contract or
			// attachment is reported as NotFoundException before any access check.
			_securityService.CanDo(MasterContractActivity.ReadContract, masterContract);
			// The blob is read by the url stored on the row, then the row's file name and type
			// replace whatever the blob returned, so the download carries the name given at
			// upload.
			var documentFile = await _blobStorageAgent.ReadDocumentAsync(_masterContractAttachmentsBlobContainerName, attachment.Url);
			documentFile.OriginalFileName = attachment.FileName;
			documentFile.ContentType = attachment.FileType;

			return documentFile;
		}

		public async Task<MasterContractAttachmentDTO> UploadDocument(int masterContractId, int documentTypeId, DocumentFile attachmentFile)
		{
			Logger.Debug($"MasterContractService: Uploading master contract {masterContractId} attachment async");
			var contract = await _masterContractRepository.FindSingleAsync(MasterContractSpecifications.ById(masterContractId), MasterContractSpecifications.Sorted.ByNumber());
			if(contract == null)
			{
				throw new NotFoundException($"Unable to find master contract Id {masterContractId}");
			}
			
			_securityService.CanDo(MasterContractActivity.UpdateContract, contract);
			
			using (var context = _attachmentRepository.CreateContext())
			using (var unitOfWork = context.CreateUnitOfWork())
			{
				// The file goes to blob storage before any row exists; a null or empty url aborts
				// with AppException before the insert.
				var url = await _blobStorageAgent.StorePrivateDocumentAsync(_masterContractAttachmentsBlobContainerName, attachmentFile);
				if (string.IsNullOrEmpty(url))
				{
					throw new AppException("Couldn't save document to azure");
				}

				var attachment = new MasterContractAttachment
                {
                    AttachmentTypeId = documentTypeId,
                    MasterContractId = masterContractId,
                    UploadDate = DateTime.Now,
                    Url = url,
                    FileName = attachmentFile.OriginalFileName,
                    FileType = attachmentFile.ContentType
                };
				
				// InsertAsync returns the new key, which is copied onto the entity so the returned
				// DTO carries it.
				attachment.Id = await _attachmentRepository.InsertAsync(attachment, context);
				
				// The event below follows SaveChanges, so a save that throws publishes nothing.
				unitOfWork.SaveChanges();
				
				_eventBus.Publish(new ContractChangedEvent(masterContractId));
				
				Logger.LogInfo($"MasterContractService: Upload master contract {masterContractId} attachment");
				// The type name is looked up after the save; a documentTypeId with no localization
				// in the user's locale makes Single throw even though the row is already saved.
				var attachmentTypes = await GetAttachmentTypeLocalizations();
				return new MasterContractAttachmentDTO
				{
					Id = attachment.Id,
					Name = attachment.FileName,
					Type = attachmentTypes.Single(t => t.Id == attachment.AttachmentTypeId).Value,
					URL = ""
				};
			}
		}
		
		public async Task DeleteDocument(int masterContractId, int attachmentId)
		{
			Logger.Debug($"MasterContractService: Deleting master contract {masterContractId} attachment async");
			var masterContract = await _masterContractRepository.FindSingleAsync(MasterContractSpecifications.ById(masterContractId), MasterContractSpecifications.Sorted.ByNumber());
			if (masterContract == null)
			{
				throw new NotFoundException($"Unable to find master contract Id {masterContractId}");
			}

			var attachment = await _attachmentRepository.FindSingleAsync(MasterContractAttachmentSpecifications.ByIdAndMasterContractId(attachmentId, masterContractId), MasterContractAttachmentSpecifications.Sorted.ByUploadDate());
			if (attachment == null)
			{
				throw new NotFoundException($"Unable to find master contract attachment Id {attachmentId}");
			}

			_securityService.CanDo(MasterContractActivity.UpdateContract, masterContract);
			
			using (var context = _attachmentRepository.CreateContext())
			using (var unitOfWork = context.CreateUnitOfWork())
			{
				// The blob is removed first, then the row is deleted and saved within the same
				// unit of work.
				await _blobStorageAgent.RemoveDocumentAsync(_masterContractAttachmentsBlobContainerName, attachment.Url);
				await _attachmentRepository.DeleteAsync(attachment, context);
				
				unitOfWork.SaveChanges();
				
				// Deleting an attachment publishes the contract event, as uploading does, and notifies
				// every asset linked to the master contract, one event per asset id.
				_eventBus.Publish(new ContractChangedEvent(masterContractId));
				// Asset ids are fetched after the save, and each one gets its own
				// AssetChangedEvent.
				var assetIds = await _masterContractRepository.GetAssetIdByMasterContractId(masterContractId);
				foreach (int assetId in assetIds)
				{
					_eventBus.Publish(new AssetChangedEvent(assetId));
				}
				
				Logger.LogInfo($"MasterContractService: Delete master contract {masterContractId} attachment");
			}
		}
		
		public async Task<IEnumerable<AttachmentTypeDTO>> GetAttachmentTypeLocalizations()
		{
			Logger.Debug("MasterContractService: Getting all localized attachment types.");
			// Only types in the user's locale are returned. The result is a lazy Select, so the
			// type adapter runs again on each enumeration; callers above enumerate it once per
			// attachment through Single.
			var attachmentTypes = await _attachmentTypeRepository.FindAsync(AttachmentTypeSpecifications.ByLocaleId(_userContext.LocaleId), AttachmentTypeSpecifications.Sorted.ByLocaleId());
			return attachmentTypes.Select(t => _typeAdapter.Create<AttachmentTypeLocale, AttachmentTypeDTO>(t));
		}
		
		/// <summary>
		/// Unlike the method above, the locale comes from the caller rather than the user context;
		/// no match throws NotFoundException.
		/// </summary>
		public async Task<AttachmentTypeDTO> GetAttachmentTypeLocalization(int attachmentTypeId, int localeId)
		{
			Logger.Debug($"MasterContractService: Getting attachment type localized name Id {attachmentTypeId} .");
			var attachmentType = await _attachmentTypeRepository.FindSingleAsync(AttachmentTypeSpecifications.ByAttachmentTypeIdAndLocaleId(attachmentTypeId, localeId), AttachmentTypeSpecifications.Sorted.ByLocaleId());
			if (attachmentType == null)
				throw new NotFoundException($"Unable to find localized name for attachment type Id {attachmentTypeId} locale Id {localeId}");
			return _typeAdapter.Create<AttachmentTypeLocale, AttachmentTypeDTO>(attachmentType);
		}

		public async Task<MasterContractDTO> UpdateDatesAsync(UpdateMasterContractDatesRequest request)
		{
			Logger.Debug($"MasterContractService: Updating master contract basic data async {request.Id} " + request);
			// Broker-scoped lookup, so another broker's contract is reported as not found.
			var masterContract = await _masterContractRepository.FindSingleAsync(MasterContractSpecifications.ById(request.Id, _userContext.BrokerId), MasterContractSpecifications.Sorted.ByNumber());
			if (masterContract == null)
			{
				throw new NotFoundException($"Unable to find master contract Id {request.Id}");
			}
			_securityService.CanDo(MasterContractActivity.UpdateContract, masterContract);
			// The new dates from the request are validated against the contract's spaces before
			// anything on the entity changes; an occupied unit throws AlreadyExistsException and
			// nothing is written.
			await ValidateSpaceVacantStatus(request.Id, request.StartsAt, request.EndsAt);
			
			// Request values are copied onto the loaded entity only after validation has passed.
			_typeAdapter.Update(request, masterContract);
			using (var context = _masterContractRepository.CreateContext())
			{
				// The update is followed at once by the ContractChangedEvent and by mapping the
				// updated entity back to a DTO.
				await _masterContractRepository.UpdateAsync(masterContract, context);
				Logger.LogInfo($"MasterContractService: MasterContract updated {masterContract.Id} " + request);
				_eventBus.Publish(new ContractChangedEvent(request.Id));
				return _typeAdapter.Create<MasterContract, MasterContractDTO>(masterContract);
			}
		}

		/// <summary>
		/// Loads every space linked to the master contract, reloads each one, and asks the space
		/// repository whether it is vacant for the given dates, passing this contract's id and the
		/// broker id. All occupied spaces are collected before throwing, so one exception names
		/// every conflicting unit. A contract with no spaces passes without a check.
		/// </summary>
		private async Task ValidateSpaceVacantStatus(int masterContractId, DateTime startsAt, DateTime? endsAt)
		{
			// Only the broker id and the master contract id are set as criteria; the other filters
			// get empty arrays here, where Archive and UnArchive pass null.
			var spaces = await _contractRepository.FindSpacesWithinContractByCriteriaAsync(null, _userContext.BrokerId, null, null, new int[0], new int[0], new int[0], new []{masterContractId});
			var occupiedSpaces = new List<Space>();
			foreach (var space in spaces)
			{
				var dbSpace = await _spaceRepository.FindByIdAsync(space.Id);
				var vacant = await _spaceRepository.IsSpaceVacant(dbSpace.Id, startsAt, endsAt, masterContractId, _userContext.BrokerId);
				if (!vacant)
                {
                    occupiedSpaces.Add(dbSpace);
                }
            }
                    
            if (occupiedSpaces.Count > 0)
            {
                // Each unit number is wrapped in angle brackets and joined with commas, so units
                // 12 and 15 give "...for unit(s): <12>, <15> for specified dates.".
                throw new AlreadyExistsException("Unable to update lease contract because there are already active leases for unit(s): " + $"{string.Join(", ", occupiedSpaces.Select(elem => "<" + elem.GetNumber() + ">"))} for specified dates.");
			}
		}

		/// <summary>
		/// Archiving is allowed only for a contract of the user's broker that is not yet archived
		/// and not expired; a null EndsAt counts as not expired.
		/// </summary>
		public async Task<MasterContractDTO> Archive(int id)
		{
			Logger.Debug($"MasterContractService: Archiving master contract async {id}");
			var masterContract = await _masterContractRepository.FindSingleAsync(MasterContractSpecifications.ById(id, _userContext.BrokerId), MasterContractSpecifications.Sorted.ByNumber());
			if (masterContract == null)
			{
				throw new NotFoundException($"Unable to find master contract Id {id}");
			}
			if (masterContract.IsArchived)
			{
				throw new BadRequestException($"Contract already archived.");
			}

			// Compared with local time: a contract whose EndsAt was yesterday is rejected here,
			// one ending tomorrow passes.
			if ((masterContract.EndsAt != null) && (masterContract.EndsAt < DateTime.Now))
			{
				throw new BadRequestException($"Contract is expired and can't be archived.");
			}

			_securityService.CanDo(MasterContractActivity.ArchiveContract, masterContract);

			// The same criteria call as in ValidateSpaceVacantStatus, materialized so the spaces
			// can be reloaded one by one.
			var spaces = (await _contractRepository.FindSpacesWithinContractByCriteriaAsync(null, _userContext.BrokerId, null, null, null, null, null, new []{id})).ToList();
			
			var dbSpaces = new List<Space>();
			foreach(FullSpace fullSpace in spaces)
			{
				Space dbSpace = await _spaceRepository.FindByIdAsync(fullSpace.Id);
				// Archived contracts no longer occupy their units, so they become available again.
				dbSpace.IsAvailable = true;
				dbSpaces.Add(dbSpace);
			}
			
			// The flag is set in memory first and saved with the space changes in one unit of work
			// below.
			masterContract.IsArchived = true;
			using (var context = _masterContractRepository.CreateContext())
			using (var unitOfWork = context.CreateUnitOfWork())
			{
				await _masterContractRepository.UpdateAsync(masterContract, context);
				foreach (Space space in dbSpaces)
				{
					await _spaceRepository.UpdateAsync(space, context);
				}
				
				unitOfWork.SaveChanges();

				// One availability event per space, each carrying a single (AssetId, BrokerId)
				// pair, so three spaces on one asset publish three events for the same pair.
				foreach (var dbSpace in dbSpaces)
				{
					var message = new SpaceAvailabilityStatsChangedEvent();
					message.Ids.Add(new Tuple<int, int>(dbSpace.AssetId, dbSpace.BrokerId));
					_eventBus.Publish(message);
				}
				
				Logger.LogInfo($"MasterContractService: MasterContract archived {masterContract.Id}");
				_eventBus.Publish(new ContractChangedEvent(id));
				return _typeAdapter.Create<MasterContract, MasterContractDTO>(masterContract);
			}
		}
		
		/// <summary>
		/// Restoring reverses Archive: the contract must be archived, its spaces must be vacant for
		/// its stored dates, and none of its spaces may be archived.
		/// </summary>
		public async Task<MasterContractDTO> UnArchive(int id)
		{
			Logger.Debug($"MasterContractService: Restoring master contract async {id}");
			var masterContract = await _masterContractRepository.FindSingleAsync(MasterContractSpecifications.ById(id, _userContext.BrokerId), MasterContractSpecifications.Sorted.ByNumber());
			if (masterContract == null)
			{
				throw new NotFoundException($"Unable to find master contract Id {id}");
			}

			if (!masterContract.IsArchived)
			{
				throw new BadRequestException($"Contract already restored.");
			}

			_securityService.CanDo(MasterContractActivity.UnArchiveContract, masterContract);
			// Validation uses the dates stored on the contract, since a restore does not change
			// them.
			await ValidateSpaceVacantStatus(masterContract.Id, masterContract.StartsAt, masterContract.EndsAt);

			var spaces = (await _contractRepository.FindSpacesWithinContractByCriteriaAsync(null, _userContext.BrokerId, null, null, null, null, null, new[] {id})).ToList();

			var dbSpaces = new List<Space>();
			foreach (FullSpace fullSpace in spaces)
			{
				Space dbSpace = await _spaceRepository.FindByIdAsync(fullSpace.Id);
				// Any archived space aborts the whole restore; because this loop runs before the
				// context is opened, nothing has been written yet.
				if (dbSpace.IsArchived)
	            {
					throw new BadRequestException("Space is archived");
                }
				// Restored contracts occupy their units again, the opposite of the change made in
				// Archive.
				dbSpace.IsAvailable = false;
				dbSpaces.Add(dbSpace);
			}

			masterContract.IsArchived = false;
			using (var context = _masterContractRepository.CreateContext())
			using (var unitOfWork = context.CreateUnitOfWork())
			{
				await _masterContractRepository.UpdateAsync(masterContract, context);
				
				foreach (Space space in dbSpaces)
                {
					await _spaceRepository.UpdateAsync(space, context);
                }

                unitOfWork.SaveChanges();
                // Events follow SaveChanges, one per space, in the same form as in Archive.
                foreach (var dbSpace in dbSpaces)
                {
                    var message = new SpaceAvailabilityStatsChangedEvent();
                    message.Ids.Add(new Tuple<int, int>(dbSpace.AssetId, dbSpace.BrokerId));
                    _eventBus.Publish(message);
                }
                
                Logger.LogInfo($"MasterContractService: MasterContract restored {masterContract.Id}");
				_eventBus.Publish(new ContractChangedEvent(id));
				return _typeAdapter.Create<MasterContract, MasterContractDTO>(masterContract);
			}
		}

		/// <summary>
		/// Combines tenant stats from the master contract repository with asset stats for the same
		/// criteria and broker. The two percentages are area over total lettable area times 100;
		/// for example 250 incoming over 1000 lettable gives 25. A total lettable area of zero
		/// yields 0 instead of dividing by zero.
		/// </summary>
		public async Task<TenantsGlobalStatsDTO> GetGlobalStatsAsync(GlobalStatsCriteria searchCriteria)
		{
			Logger.Debug($"MasterContractService: Getting tenants global stats by criteria {searchCriteria} async");
			var brokerId = _userContext.BrokerId;
			var stats = await _masterContractRepository.GetGlobalStatsAsync(searchCriteria.AssetIds, searchCriteria.Cities, searchCriteria.MarketIds, brokerId);
			var globalStats = await _assetRepository.GetGlobalStatsAsync(searchCriteria.AssetIds, searchCriteria.Cities, searchCriteria.MarketIds, brokerId);
			var res = _typeAdapter.Create<TenantsGlobalStats, TenantsGlobalStatsDTO>(stats);
			res.AssetsCount = globalStats.AssetsCount;
			res.CommitedPercent = globalStats.TotalLettableArea == 0 ? 0 : stats.TotalIncomingArea * 100 / globalStats.TotalLettableArea;
			res.InPlacePercent = globalStats.TotalLettableArea == 0 ? 0 : stats.TotalInplaceArea * 100 / globalStats.TotalLettableArea;
			return res;
		}
		
        /// <summary>
        /// With throwExceptions true, the only way this class calls it, a null contract throws
        /// NotFoundException and a permitted one is mapped after CanDo with the master contract
        /// read activity. With false, null is returned for a missing contract, and TryCanDo is
        /// asked for the contract aggregate's read activity, returning null when it fails.
        /// </summary>
        private MasterContractDTO ProcessEntity(MasterContract contract, int contractId, bool throwExceptions = true)
		{
			if(contract == null)
			{
				if (throwExceptions)
				{
				throw new NotFoundException($"Unable to find contract Id {contractId}");
				}
			
				return null;
			}
			
            if (throwExceptions)
            {
            	_securityService.CanDo(MasterContractActivity.ReadContract, contract);
            	return _typeAdapter.Create<MasterContract, MasterContractDTO>(contract);
			}
			if (_securityService.TryCanDo(ContractActivity.ReadContract, contract))
            {
            	return _typeAdapter.Create<MasterContract, MasterContractDTO>(contract);
            }
            return null;
        }
    }
}
