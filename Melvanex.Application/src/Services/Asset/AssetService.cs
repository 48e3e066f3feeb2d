/*
 * Serves asset reads and writes, with each result checked against the current user's role, broker
 * and permissions before it is returned. Reads fetch entities from repositories and pass them
 * through ProcessEntity, which checks read permission and maps them to DTOs; FillExtraFields then
 * adds the broker name and area statistics with two more lookups per DTO. Writes run inside a
 * context created by the asset repository, which the landlord, object, floor and space
 * repositories also receive, and publish AssetCreatedEvent or AssetChangedEvent only after the
 * write has gone through. Archiving and broker changes share one requirements check based on deals
 * and contracts.
 */
using System;
using System.Collections.Generic;
using System.Configuration;
using System.Data;
using System.Linq;
using System.Threading.Tasks;

using Melvanex.Application.Context;
using Melvanex.Application.DTO.AssetAgg;
using Melvanex.Application.DTO.AssetObjectAgg;
using Melvanex.Application.DTO.FloorAgg;
using Melvanex.Application.DTO.GlobalStatsAgg;
using Melvanex.Application.DTO.MarketAgg;
using Melvanex.Application.DTO.SpaceAgg;
using Melvanex.Application.Exceptions;
using Melvanex.Application.Security;
using Melvanex.Application.Services.AssetObject;
using Melvanex.Application.Services.Floor;
using Melvanex.Application.Services.Space;
using Melvanex.Application.TypeAdapter;
using Melvanex.DataAccess.Base;
using Melvanex.DataAccess.Repositories.AssetAgg;
using Melvanex.DataAccess.Repositories.AssetObjectAgg;
using Melvanex.DataAccess.Repositories.BrokerAgg;
using Melvanex.DataAccess.Repositories.FloorAgg;
using Melvanex.DataAccess.Repositories.SpaceAgg;
using Melvanex.DataAccess.ServiceAgents;
using Melvanex.DataAccess.ServiceAgents.File;
using Melvanex.Domain.Aggregates.AssetAgg;
using Melvanex.Domain.Aggregates.AssetObjectAgg;
using Melvanex.Domain.Aggregates.FloorAgg;
using Melvanex.Domain.Aggregates.SpaceAgg;
using Melvanex.Domain.Specifications;
using Melvanex.Infrastructure.Logging.Base;

using Melvanex.DataAccess.Repositories.MarketAgg;
using Melvanex.DataAccess.Repositories.DealAgg;
using Melvanex.DataAccess.Repositories.ContractAgg;
using Melvanex.Infrastructure.Messaging.Base;
using Melvanex.Domain.Events.Asset;

namespace Melvanex.Application.Services.Asset
{
	using Role = Melvanex.Domain.Aggregates.ClientAgg.Role;

	public class AssetService : IAssetService
	{
		#region Fields

		/// <summary>
		/// Static, so one logger instance is shared by every AssetService.
		/// </summary>
		private static readonly ILogger Logger = LoggerFactory.CreateLog();

		private readonly ISecurityService _securityService;
		/// <summary>
		/// Supplies the caller's Role, BrokerId and LocaleId, which scope almost every query and
		/// permission decision below.
		/// </summary>
		private readonly IUserContext<int> _userContext;
		private readonly ITypeAdapter _typeAdapter;
		private readonly IAssetRepository _assetRepository;
		private readonly IAssetObjectRepository _assetObjectRepository;
		private readonly IAssetLandlordRepository _assetLandLordRepository;
		private readonly IFloorsRepository _floorRepository;
		private readonly ISpaceRepository _spaceRepository;
        private readonly IAssetObjectService _assetObjectService;
        private readonly IFloorService _floorService;
        private readonly ISpaceService _spaceService;
        private readonly IBrokerRepository _brokerRepository;
		private readonly IAssetStatisticsRepository _assetStatisticsRepository;
		private readonly IAzureBlobStorageServiceAgent _blobStorageAgent;
		private readonly IMarketRepository _marketRepository;
		private readonly IDealRepository _dealRepository;
		private readonly IContractRepository _contractRepository;
		private readonly IEventBus _eventBus;

		/// <summary>
		/// Blob container used by SetImage and ResetImage for both storing and removing asset
		/// images.
		/// </summary>
		private readonly string _assetImagesBlobContainerName;
		#endregion

		#region Constructor

		public AssetService(
			ISecurityService securityService,
			IUserContext<int> userContext,
			ITypeAdapter typeAdapter,
			IAssetRepository assetRepository,
			IAssetObjectRepository assetObjectRepository,
			IAssetLandlordRepository assetLandLordRepository,
			IFloorsRepository floorRepository,
			ISpaceRepository spaceRepository,
			IAssetObjectService assetObjectService,
            IFloorService floorService,
            ISpaceService spaceService,
			IBrokerRepository brokerRepository,
            IMarketRepository marketRepository,
			IAssetStatisticsRepository assetStatisticsRepository,
			IDealRepository dealRepository,
			IContractRepository contractRepository,
			IAzureBlobStorageServiceAgent blobStorageAgent,
			IEventBus eventBus)
		{
			_securityService = securityService;
			_userContext = userContext;
			_typeAdapter = typeAdapter;
			_assetRepository = assetRepository;
			_assetObjectRepository = assetObjectRepository;
			_assetLandLordRepository = assetLandLordRepository;
			_floorRepository = floorRepository;
			_spaceRepository = spaceRepository;
			_assetObjectService = assetObjectService;
            _floorService = floorService;
            _spaceService = spaceService;
			_brokerRepository = brokerRepository;
			_assetStatisticsRepository = assetStatisticsRepository;
			_dealRepository = dealRepository;
			_contractRepository = contractRepository;
			_blobStorageAgent = blobStorageAgent;
			_eventBus = eventBus;

			// Read once per service instance; ConfigurationManager.AppSettings yields null when
			// the key is absent, and that null is then passed to every blob call.
			_assetImagesBlobContainerName = ConfigurationManager.AppSettings["AssetImagesBlobContainerName"];
			_marketRepository = marketRepository;
		}

		#endregion

		#region Interface implementation

		/// <summary>
		/// Broker and BrokerHelper callers are pinned to their own broker: a null brokerId becomes
		/// theirs, and a different id throws AppSecurityException. Every other role passes brokerId
		/// through unchanged, so it can stay null.
		/// </summary>
		public async Task<IEnumerable<AssetDTO>> GetAssetsAsync(int? brokerId)
		{
			Logger.Debug($"AssetService: Getting assets async for broker {brokerId}");
			
			if (_userContext.Role == (int)Role.Broker || _userContext.Role == (int)Role.BrokerHelper)
			{
				if (brokerId == null)
				{
					brokerId = _userContext.BrokerId;
				}
				else if (_userContext.BrokerId != brokerId)
				{
					throw new AppSecurityException();
				}
			}
			
			// The flag passed to AssetSpecifications.Any is false only for Admin and true for all
			// other roles.
			var entities = await _assetRepository.FindAsync(AssetSpecifications.Any(brokerId, _userContext.Role != (int)Role.Admin));

			// ProcessEntities runs in non-throwing mode, so assets the caller may not read are
			// dropped from the list instead of failing the call; ToList materializes before the
			// awaits below.
			var dtos = ProcessEntities(entities).ToList();
			foreach (var dto in dtos)
			{
				// Sequential per DTO: N assets cost 2N extra repository calls, and one missing
				// broker or statistics row throws and fails the whole list.
				await FillExtraFields(dto);
			}

			return dtos;
		}

		/// <summary>
		/// Same broker pinning as the overload above, but the null case writes the caller's broker
		/// id back into the request object itself.
		/// </summary>
		public async Task<IEnumerable<AssetDTO>> GetAssetsAsync(AssetsSearchRequest request)
		{
			Logger.Debug("AssetService: Getting assets async");

			if (_userContext.Role == (int)Role.Broker || _userContext.Role == (int)Role.BrokerHelper)
			{
				if (request.BrokerId == null)
				{
					request.BrokerId = _userContext.BrokerId;
				}
				else if (_userContext.BrokerId != request.BrokerId)
				{
					throw new AppSecurityException();
				}
			}
			var entities = await _assetRepository.GetFiltered(request.Assets, request.Cities, request.Markets, request.AssetStates, request.BrokerId);

			var dtos = ProcessEntities(entities).ToList();

			foreach (var dto in dtos)
			{
				await FillExtraFields(dto);
			}

			return dtos;
		}

		public async Task<AssetDTO> GetAsync(int id)
		{
			Logger.Debug($"AssetService: Getting Asset Id {id} async");
			
			// Unlike GetAssetsAsync, the flag here is false only for BrokerHelper. The sort order
			// only decides which row is returned if the specification matches more than one.
			var asset = await _assetRepository.FindSingleAsync(AssetSpecifications.ById(id, _userContext.BrokerId, _userContext.Role != (int)Role.BrokerHelper), AssetSpecifications.Sorted.ByName(true));
			if (asset != null)
			{
				// Landlords are not part of the asset query; they are loaded separately and
				// attached only when the asset was found.
				var assetLandlordList = await _assetLandLordRepository.FindAsync(
	                AssetLandlordSpecifications.ByAssetId(asset.Id),
	                AssetLandlordSpecifications.Sorted.ById());

				asset.Landlords = assetLandlordList;
			}

			// Throwing mode: a null asset raises NotFoundException carrying the requested id, and
			// read permission is checked through CanDo before mapping.
			var dto = ProcessEntity(asset, id);

			await FillExtraFields(dto);

			return dto;
		}

		/// <summary>
		/// Builds on GetAsync, so it inherits that method's not-found and permission behaviour. The
		/// child collections then come from three separate services, each keyed by the asset id.
		/// </summary>
		public async Task<FullAssetDTO> GetFullAsync(int id)
		{
			Logger.Debug($"AssetService: Getting Asset Id {id} full info async");
			
			var shortDto = await GetAsync(id);
			if (shortDto == null)
			{
				return null;
			}

			var fullDto = new FullAssetDTO(shortDto);

			// Runs the broker and statistics lookups again, this time on the FullAssetDTO
			// instance.
			await FillExtraFields(fullDto);
			fullDto.Objects = await _assetObjectService.GetAssetObjectsForAssetAsync(id, true);
			fullDto.Floors = await _floorService.GetObjectsForAssetAsync(id);
			// The space service returns base DTOs, and the type adapter converts the sequence to
			// SpaceDTO for the full view.
			fullDto.Spaces = _typeAdapter.Create<IEnumerable<SpaceBaseDTO>, IEnumerable<SpaceDTO>>(await _spaceService.GetSpacesForAssetAsync(id));

			return fullDto;
		}

		/// <summary>
		/// Order: permission check, then name uniqueness per broker, then the whole tree is
		/// inserted level by level, because each child needs the id its parent insert returned.
		/// </summary>
		public async Task<AssetDTO> CreateAsync(CreateAssetRequest request)
		{
			Logger.Debug($"AssetService: Creating new asset {request.Name} async " + request);

			_securityService.CanDo(Activities.AssetAgg.CreateAsset);

			// A match on the same name and broker id rejects the request with
			// AlreadyExistsException; the same name under a different broker is allowed.
			var existingAsset = await _assetRepository.FindSingleAsync(
				AssetSpecifications.ByNameAndBroker(request.Name, request.BrokerId),
				AssetSpecifications.Sorted.ById(true));
			
			if (existingAsset != null)
			{
				throw new AlreadyExistsException($"Asset with same name already exists {request.Name}");
			}

			var asset = _typeAdapter.Create<CreateAssetRequest, Domain.Aggregates.AssetAgg.Asset>(request);
			
			using (var context = _assetRepository.CreateContext())
			{
				// The generated id is written back onto the entity, so child rows, the image and
				// the event can all refer to it.
				asset.Id = await _assetRepository.InsertAsync(asset, context);

				if (request.AssetObjects != null)
				{
					foreach (CreateAssetObjectRequest assetObjectRequest in request.AssetObjects)
					{
						// The request's child objects are mutated to carry the new parent ids, and
						// the asset's BrokerId is copied down so every row in the tree shares one
						// broker.
						assetObjectRequest.AssetId = asset.Id;
						assetObjectRequest.BrokerId = asset.BrokerId;

						Domain.Aggregates.AssetObjectAgg.AssetObject assetObject = _typeAdapter.Create<CreateAssetObjectRequest, Domain.Aggregates.AssetObjectAgg.AssetObject>(assetObjectRequest);

						assetObject.Id = await _assetObjectRepository.InsertAsync(assetObject, context);

						if (assetObjectRequest.Floors != null)
						{
							foreach (CreateFloorRequest floorRequest in assetObjectRequest.Floors)
							{
								Domain.Aggregates.FloorAgg.Floor floor = _typeAdapter.Create<CreateFloorRequest, Domain.Aggregates.FloorAgg.Floor>(floorRequest);
								
								floor.AssetId = asset.Id;
								floor.AssetObjectId = assetObject.Id;
								floor.BrokerId = asset.BrokerId;
								
								floor.Id = await _floorRepository.InsertAsync(floor, context);

								if (floorRequest.Spaces != null)
								{
									foreach (CreateSpaceRequest spaceRequest in floorRequest.Spaces)
									{
										var space = _typeAdapter.Create<CreateSpaceRequest, Domain.Aggregates.SpaceAgg.Space>(spaceRequest);

										// Examples: "12" gives NumericNumber 12 and TextNumber
										// null; "12A" gives TextNumber "12A"; "007" parses to 7,
										// so its leading zeros are lost; " 12 " parses because
										// int.TryParse allows surrounding whitespace; a null
										// Number fails to parse and is stored as a null
										// TextNumber.
										int parsedNumber;
										int? numericNumber = null;
										string textNumber = null;

										// normalize space number: store separate text and numeric fields
										if (int.TryParse(spaceRequest.Number, out parsedNumber))
										{
											numericNumber = parsedNumber;
										}
										else
										{
											textNumber = spaceRequest.Number;
										}

										space.AssetId = asset.Id;
										space.AssetObjectId = assetObject.Id;
										space.FloorId = floor.Id;

										space.BrokerId = asset.BrokerId;
										space.TextNumber = textNumber;
										space.NumericNumber = numericNumber;

										space.Id = await _spaceRepository.InsertAsync(space, context);
									}
								}
							}
						}
					}
				}

				if (request.Landlords != null)
				{
					var assetLandlords = new List<AssetLandlord>();
					foreach (AssetLandlordDTO assetLandlordDto in request.Landlords)
					{
						AssetLandlord assetLandlord = _typeAdapter.Create<AssetLandlordDTO, AssetLandlord>(assetLandlordDto);
						assetLandlord.AssetId = asset.Id;

						// Each inserted landlord keeps its generated id and is collected, so the
						// returned DTO lists the landlords as they were stored.
						assetLandlord.Id = _assetLandLordRepository.Insert(assetLandlord, context);
						
						assetLandlords.Add(assetLandlord);
					}
					asset.Landlords = assetLandlords;
				}

				// Set image if exists
				if (request.Image != null)
				{
					// SetImage reloads the asset by id, checks the separate UpdateAssetImage
					// activity and opens its own context and unit of work. Creating an asset with
					// an image therefore also needs that permission.
					await SetImage(asset.Id, request.Image);
				}
			}
			
			Logger.LogInfo($"AssetService: New asset created {asset.Id} async " + asset);
			// Mapped from the in-memory entity, including the landlords attached above, instead of
			// reloading the asset from the repository.
			var dto = _typeAdapter.Create<Domain.Aggregates.AssetAgg.Asset, AssetDTO>(asset);
			
			await FillExtraFields(dto);

			// Reached only when every insert, the image and the extra-field lookups succeeded; any
			// exception above means no event is published.
			_eventBus.Publish(new AssetCreatedEvent(asset.Id));

			return dto;
		}

		/// <summary>
		/// Order: existence, then deal and contract requirements, then the ArchiveAsset permission.
		/// The requirements step calls GetAsync, so a caller without read access fails there first.
		/// </summary>
		public async Task<AssetDTO> MoveToArchiveAsync(int id)
		{
			Logger.Debug($"AssetService: Moving Asset Id {id} to archive async");

			var assetEntity = await _assetRepository.FindByIdAsync(id);
			if (assetEntity == null)
			{
				throw new NotFoundException($"Unable to find Asset Id {id}");
			}

			var checkResults = await CheckRequirementsForArchiving(id);

			if (!checkResults.Result)
			{
				throw new BadRequestException("Asset does not satisfy requirements to archive");
			}

			_securityService.CanDo(Activities.AssetAgg.ArchiveAsset, assetEntity);
			
			using (var context = _assetRepository.CreateContext())
			{
				// Only the state changes; the DTO is mapped and enriched while the context is
				// still open, and the event follows.
				assetEntity.State = AssetState.Archive;
				await _assetRepository.UpdateAsync(assetEntity, context);
				
				Logger.LogInfo($"AssetService: Asset Id {assetEntity.Id} archived");
				
				var result = _typeAdapter.Create<Domain.Aggregates.AssetAgg.Asset, AssetDTO>(assetEntity);
				await FillExtraFields(result);

				_eventBus.Publish(new AssetChangedEvent(assetEntity.Id));

				return result;
			}
		}

		/// <summary>
		/// Order: existence, UpdateAsset permission, name uniqueness, broker-change requirements,
		/// then the entity update and a landlord diff inside one context.
		/// </summary>
		public async Task<AssetDTO> UpdateAsync(int id, UpdateAssetRequest request)
		{
			Logger.Debug($"AssetService: Updating asset {id} " + request);

			var existingAsset = await _assetRepository.FindByIdAsync(id);
			if (existingAsset == null)
			{
				throw new NotFoundException($"Unable to find asset Id {id}");
			}

			_securityService.CanDo(Activities.AssetAgg.UpdateAsset, existingAsset);

			var asset = await _assetRepository.FindSingleAsync(
				AssetSpecifications.AnotherWithNameAndBroker(id, request.Name, request.BrokerId),
				AssetSpecifications.Sorted.ById(true));
			
			// The extra Id comparison means a match on the asset being edited is never treated as
			// a duplicate.
			if (asset != null && asset.Id != existingAsset.Id)
			{
				throw new AlreadyExistsException($"Asset with same name already exists {request.Name}");
			}

			// Requirements check for broker changing
			if (existingAsset.BrokerId != request.BrokerId)
			{
				// A new broker id is accepted only if the asset has no deals, archived deals or
				// contracts, the same rule that applies to archiving.
				var checkResults = await CheckRequirementsForBrokerChanging(id);

				if (!checkResults.Result)
				{
					throw new BadRequestException("Asset does not satisfy requirements to change broker");
				}
			}


			// Landlord diff example: stored ids 3, 5, 7 and request ids 5 and 0 delete 3 and 7,
			// keep 5, and insert the entry with id 0. A null request list deletes all of them.
			var assetLandlordList = await _assetLandLordRepository.FindAsync(
				AssetLandlordSpecifications.ByAssetId(existingAsset.Id),
				AssetLandlordSpecifications.Sorted.ById());

			var preservedLandlordIds = (request.Landlords ?? new List<AssetLandlordDTO>()).Where(p => p.Id != 0).Select(p => p.Id).ToList();

			// A deferred LINQ query; it is evaluated in the foreach inside the context, against
			// the preserved id list built just above.
			var landlordsToDelete = assetLandlordList.Where(obj => !preservedLandlordIds.Contains(obj.Id));

			// Copies request values onto the entity; this runs after the BrokerId comparison
			// above, so that check still saw the old broker.
			_typeAdapter.Update(request, existingAsset);
			
			using (var context = _assetRepository.CreateContext())
			{
				await _assetRepository.UpdateAsync(existingAsset, context);

				foreach (AssetLandlord assetLandlord in landlordsToDelete)
				{
					await _assetLandLordRepository.DeleteAsync(assetLandlord, context);
				}

				var assetLandlords = new List<AssetLandlord>();
				
				if (request.Landlords != null)
				{
					foreach (AssetLandlordDTO assetLandlord in request.Landlords)
					{
						// Id 0 marks a new landlord to insert. Entries with a nonzero id are not
						// written to the repository; they are only mapped back for the response.
						if (assetLandlord.Id == 0)
						{
							var assetLandlordEntity = _typeAdapter.Create<AssetLandlordDTO, AssetLandlord>(assetLandlord);
							assetLandlordEntity.AssetId = existingAsset.Id;
							
							assetLandlordEntity.Id = await _assetLandLordRepository.InsertAsync(assetLandlordEntity, context);
							
							assetLandlords.Add(assetLandlordEntity);
						}
						else
						{
							assetLandlords.Add(_typeAdapter.Create<AssetLandlordDTO, AssetLandlord>(assetLandlord));
						}
					}
				}
				// Gives the returned DTO the request's landlord list, with generated ids for the
				// new entries.
				existingAsset.Landlords = assetLandlords;

				Logger.LogInfo($"AssetService: Asset updated async {existingAsset.Id} " + request);
			}
			
			var dto = _typeAdapter.Create<Domain.Aggregates.AssetAgg.Asset, AssetDTO>(existingAsset);
			
			await FillExtraFields(dto);
			
			_eventBus.Publish(new AssetChangedEvent(existingAsset.Id));

			return dto;
		}

		/// <summary>
		/// Fails with NotFoundException when the asset has no image URL. Otherwise it deletes the
		/// blob, clears the image fields, updates the row in a ReadCommitted unit of work and
		/// publishes the change after SaveChanges.
		/// </summary>
		public async Task ResetImage(int assetId)
		{
			Logger.Debug($"AssetService: Resetting asset {assetId} image async");

			var asset = await _assetRepository.FindByIdAsync(assetId);
			if (asset == null)
			{
				throw new NotFoundException($"Unable to find asset Id {assetId}");
			}

			_securityService.CanDo(Activities.AssetAgg.UpdateAsset, asset);

			// remove existing image
			if (!string.IsNullOrWhiteSpace(asset.MainImageUrl))
			{
				using (var context = _assetRepository.CreateContext())
				{
					using (var unitOfWork = context.CreateUnitOfWork(IsolationLevel.ReadCommitted))
					{
						await _blobStorageAgent.RemoveImageAsync(_assetImagesBlobContainerName, asset.MainImageUrl);
						asset.ResetImage();

						await _assetRepository.UpdateAsync(asset, context);

						unitOfWork.SaveChanges();

						_eventBus.Publish(new AssetChangedEvent(asset.Id));

						Logger.LogInfo($"AssetService: Asset image reset async {asset.Id}");
					}
				}
			}
			else
			{
				throw new NotFoundException($"Unable to find image for asset Id {assetId}");
			}
		}

		/// <summary>
		/// Replaces any existing image: the old blob is removed, the new file is stored, and its
		/// URL and content type are saved on the asset before SaveChanges commits the unit of work.
		/// </summary>
		public async Task SetImage(int assetId, ImageFile imageFile)
		{
			Logger.Debug($"AssetService: Setting asset {assetId} image async");
			
			var asset = await _assetRepository.FindByIdAsync(assetId);
			if (asset == null)
			{
				throw new NotFoundException($"Unable to find asset Id {assetId}");
			}

			_securityService.CanDo(Activities.AssetAgg.UpdateAssetImage, asset);

			using (var context = _assetRepository.CreateContext())
			{
				using (var unitOfWork = context.CreateUnitOfWork(IsolationLevel.ReadCommitted))
				{
					// remove existing image
					if (!string.IsNullOrWhiteSpace(asset.MainImageUrl))
					{
						await _blobStorageAgent.RemoveImageAsync(_assetImagesBlobContainerName, asset.MainImageUrl);
					}

					// The URL returned by the blob agent is what gets stored on the asset, and it
					// is the value later passed back for removal.
					var blobUrl = await _blobStorageAgent.StoreImageAsync(_assetImagesBlobContainerName, imageFile);
					asset.MainImageUrl = blobUrl;
					asset.MainImageContentType = imageFile.ContentType;

					await _assetRepository.UpdateAsync(asset, context);

					unitOfWork.SaveChanges();

					_eventBus.Publish(new AssetChangedEvent(asset.Id));

					Logger.LogInfo($"AssetService: Asset image set async {asset.Id}");
				}
			}
		}

		/// <summary>
		/// Checks existence and the ReadRanges permission before the repository computes the
		/// ranges; the result is mapped straight to a DTO.
		/// </summary>
		public async Task<AssetRangesDTO> GetAssetRanges(int assetId)
		{
			Logger.Debug($"AssetService: Getting ranges for asset {assetId}");

			var asset = await _assetRepository.FindByIdAsync(assetId);
			if (asset == null)
			{
				throw new NotFoundException($"Unable to find asset Id {assetId}");
			}

			_securityService.CanDo(Activities.AssetAgg.ReadRanges, asset);

			var result = await _assetRepository.GetAssetRanges(assetId);
			return _typeAdapter.Create<AssetRanges, AssetRangesDTO>(result);
		}

		/// <summary>
		/// The broker filter always comes from the user context, never from the criteria.
		/// Unreadable rows are dropped, and FillExtraFields is not run, so the stats come only from
		/// the AssetWithStats entities.
		/// </summary>
		public async Task<AssetSearchResponse> FindByCriteria(AssetSearchCriteriaDTO criteria)
		{
			Logger.Debug("AssetService: Search asset by criteria");

			if (criteria == null)
			{
				throw new BadRequestException("AssetSearchCriteriaDTO should be specified");
			}

			var entities = await _assetRepository.FindByCriteriaWithStats(
				brokerId: _userContext.BrokerId,
				marketIds: criteria.Markets,
				assetName: criteria.AssetName,
				assetAddress: criteria.AssetAddress,
				assetIds: criteria.AssetIds,
				cities: criteria.Cities,
				sortBy: criteria.SortBy,
				sortDirection: criteria.SortDirection,
				pageNumber: criteria.PageNumber,
				pageSize: criteria.PageSize);

			var assetDtos = ProcessEntities(entities).ToList();

			// Only Items is set; the response carries no total count.
			return new AssetSearchResponse
			{
				Items = assetDtos
			};
		}

		/// <summary>
		/// Non-admin callers without a broker id are rejected. An admin without a broker passes a
		/// null broker id to the statistics query. The permission checked is the ListSpaces
		/// activity.
		/// </summary>
		public async Task<AssetExtendedStatisticsDTO> GetStatisticsAsync(int? assetId)
		{
			var brokerId = _userContext.BrokerId;

			if (_userContext.Role != (int)Role.Admin && brokerId == null)
			{
				throw new AppSecurityException();
			}

			_securityService.CanDo(Activities.AssetAgg.ListSpaces);

			var stats = await _assetStatisticsRepository.GetExtendedAsync(assetId, brokerId);
			
			var result = _typeAdapter.Create<AssetExtendedStatistics, AssetExtendedStatisticsDTO>(stats);

			// Percent of rentable area, for example 100 * 250 / 1000 = 25 for Availability 250 of
			// 1000. A zero or negative total yields 0 instead of dividing by it.
			result.AvailabilityPercent = result.TotalRentableArea > 0 ? 100 * result.Availability / result.TotalRentableArea : 0;
			result.VacancyPercent = result.TotalRentableArea > 0 ? 100 * result.Vacancy / result.TotalRentableArea : 0;
			result.OccupancyPercent = result.TotalRentableArea > 0 ? 100 * result.Occupancy / result.TotalRentableArea : 0;

			return result;
		}

		public async Task<IEnumerable<string>> GetCities()
		{
			Logger.Debug("AssetService: Getting cities async");

			// Cities are scoped by the caller's broker id, which may be null.
			return await _assetRepository.GetCities(_userContext.BrokerId);
		}

		public async Task<GlobalStatsDTO> GetGlobalStatsAsync(GlobalStatsCriteria searchCriteria)
		{
			Logger.Debug($"AssetService: Getting asset global stats by criteria {searchCriteria} async");

			// The broker scope comes from the user context, never from searchCriteria.
			var brokerId = _userContext.BrokerId;

			var stats = await _assetRepository.GetGlobalStatsAsync(searchCriteria.AssetIds, searchCriteria.Cities, searchCriteria.MarketIds, brokerId);

			return _typeAdapter.Create<Domain.Aggregates.GlobalStatsAgg.GlobalStats, GlobalStatsDTO>(stats);
		}

		public async Task<IEnumerable<MarketDTO>> GetMarketsAsync()
		{
			Logger.Debug($"AssetService: Getting assets markets");

			// Markets are scoped by the caller's broker id.
			var entities = await _marketRepository.GetAssetsMarkets(_userContext.BrokerId);

			return _typeAdapter.Create<IEnumerable<Domain.Aggregates.MarketAgg.Market>, IEnumerable<MarketDTO>>(entities);
		}

		/// <summary>
		/// GetAsync runs first, so a missing or unreadable asset throws before any query. Then
		/// three checks run in turn: active deals, archived deals and contracts. The first
		/// non-empty result returns false, and true only when all three are empty.
		/// </summary>
		public async Task<AssetRequirentsValidationResponse> CheckRequirementsForArchiving(int id)
		{
            var assetDTO = await GetAsync(id);

			// brokerId is null, so deals of any broker on this asset block the operation; a page
			// size of 1 is enough because only whether any row exists matters.
			var deals = await _dealRepository.FindByCriteria(
				brokerId: null,
				dealStateIds: null,
                dealTypeId: null,
				cities: null,
				marketId: null,
				subMarketId: null,
				assetIds: new[] { id },
				dealNames: null,
				tenantIds: null,
				allStates: null,
				dealIds: null,
				sortBy: "name",
				sortDirection: 0,
				pageNumber: 1,
				pageSize: 1,
				localeId: _userContext.LocaleId);

			if (deals.Any())
			{
				return new AssetRequirentsValidationResponse { Result = false };
			}

			// Same filters with onlyArchived set, so archived deals also prevent archiving or a
			// broker change.
			var archivedDeals = await _dealRepository.FindByCriteria(
				brokerId: null,
				dealStateIds: null,
                dealTypeId: null,
				cities: null,
				marketId: null,
				subMarketId: null,
				assetIds: new[] { id },
				dealNames: null,
				tenantIds: null,
				allStates: null,
				dealIds: null,
				sortBy: "name",
				sortDirection: 0,
				pageNumber: 1,
				pageSize: 1,
				localeId: _userContext.LocaleId,
				onlyArchived: true);

			if (archivedDeals.Any())
			{
				return new AssetRequirentsValidationResponse { Result = false };
			}

			var contracts = await _contractRepository.GetContractsByAssetId(id);

			if (contracts.Any())
			{
				return new AssetRequirentsValidationResponse { Result = false };
			}


			return new AssetRequirentsValidationResponse { Result = true };
		}

		/// <summary>
		/// A broker change is allowed under exactly the same deal and contract rules as archiving.
		/// </summary>
		public async Task<AssetRequirentsValidationResponse> CheckRequirementsForBrokerChanging(int id)
		{
			return await CheckRequirementsForArchiving(id);
		}

		#endregion

		#region Helper methods

		/// <summary>
		/// Both lookups are required: a missing broker or a missing statistics row makes the whole
		/// enclosing request fail.
		/// </summary>
		private async Task FillExtraFields(AssetDTO dto)
		{
			await SetBrokerName(dto);

			await SetStatisticsValues(dto);
		}

		private async Task SetBrokerName(AssetDTO dto)
		{
			var broker = await _brokerRepository.FindByIdAsync(dto.BrokerId);
			if (broker == null)
			{
				throw new NotFoundException($"Unable to find broker Id {dto.BrokerId}");
			}
			dto.BrokerName = broker.Name;
		}

		/// <summary>
		/// Only TotalRentableArea and Occupancy are copied; a null statistics row throws
		/// AppException.
		/// </summary>
		private async Task SetStatisticsValues(AssetDTO dto)
		{
			var stats = await _assetStatisticsRepository.GetByIdAsync(dto.Id);
			if (stats == null)
			{
				throw new AppException($"Unable to calculate statistics for asset Id = {dto.Id}");
			}

			dto.TotalRentableArea = stats.TotalRentableArea;
			dto.Occupancy = stats.Occupancy;
		}
		
		/// <summary>
		/// Non-throwing mode: null entities and entities that fail TryCanDo become null and are
		/// filtered out. ToList runs the permission checks once, at call time.
		/// </summary>
		private IEnumerable<AssetDTO> ProcessEntities(IEnumerable<Domain.Aggregates.AssetAgg.Asset> assets)
		{
			return assets.Select(asset => ProcessEntity(asset, asset.Id, false)).Where(processed => processed != null).ToList();
		}

		/// <summary>
		/// Two modes. The throwing mode raises NotFoundException on null and calls CanDo without
		/// reading its result. The other mode maps only when TryCanDo returns true, and otherwise
		/// returns null.
		/// </summary>
		private AssetDTO ProcessEntity(Domain.Aggregates.AssetAgg.Asset asset, int assetId, bool throwExceptions = true)
		{
			if (asset == null)
			{
				if (throwExceptions)
				{
					throw new NotFoundException($"Unable to find asset Id {assetId}");
				}
				return null;
			}

			if (throwExceptions)
			{
				_securityService.CanDo(Activities.AssetAgg.ReadAsset, asset);
				// The runtime type check picks the AssetWithStats mapping when the repository
				// returned stats-bearing entities, so those values reach the DTO.
				var withStats = asset as AssetWithStats;
				if (withStats != null)
				{
					return _typeAdapter.Create<AssetWithStats, AssetDTO>(withStats);
				}
				return _typeAdapter.Create<Domain.Aggregates.AssetAgg.Asset, AssetDTO>(asset);
			}

			if (_securityService.TryCanDo(Activities.AssetAgg.ReadAsset, asset))
			{
				var withStats = asset as AssetWithStats;
				if (withStats != null)
				{
					return _typeAdapter.Create<AssetWithStats, AssetDTO>(withStats);
				}
				return _typeAdapter.Create<Domain.Aggregates.AssetAgg.Asset, AssetDTO>(asset);
			}

			return null;
		}


		#endregion
	}
}
