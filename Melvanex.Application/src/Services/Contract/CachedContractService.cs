/*
 * Wraps the contract service with cache-aside reads: single-contract, full-contract and
 * empty-filter search lookups try IAppCacheProvider first, and on a miss call the inner service
 * and store its result. Cache keys combine the contract id, or the asset id and status for
 * searches, with the broker id and role read from the user context. Users with a different broker
 * or role therefore get separate entries. Both contract shapes for one id share a region keyed by
 * that id, while search results share one region for all contracts. Stats, update and create calls
 * go straight to the inner service and never read or write the cache.
 */
using System.Threading.Tasks;
using Melvanex.Application.DTO.ContractAgg;
using Melvanex.Application.DTO.IndustryStatsAgg;
using Melvanex.Application.Services.Cache;
using Melvanex.Application.Services.Cache.Regions;
using Melvanex.Application.Context;
using Melvanex.Infrastructure.Cache.Base;
using Melvanex.Infrastructure.Logging.Base;

namespace Melvanex.Application.Services.Contract
{
    /// <summary>
    /// Represents the contact service with caching mechanism
    /// </summary>
    public class CachedContractService
        : IContractService, ICacheDecorated<ContractRegionKey, ContractCacheKey>
    {
        private readonly ContractService _contractService;
        /// <summary>
        /// Supplies BrokerId and Role, which are read each time a key is built, so every key
        /// reflects the user of the current call.
        /// </summary>
        private readonly IUserContext<int> _userContext;
        private readonly IAppCacheProvider _cacheProvider;

        /// <summary>
        /// Static, so one logger is shared by every instance.
        /// </summary>
        private static readonly ILogger Logger = LoggerFactory.CreateLog();

        /// <summary>
        /// Initializes a new instance of the <see cref="CachedContractService"/> class
        /// </summary>
        public CachedContractService(ContractService contractService, IUserContext<int> userContext, IAppCacheProvider cacheProvider)
        {
            _contractService = contractService;
            _userContext = userContext;
            _cacheProvider = cacheProvider;
        }

        /// <summary>
        /// Get contract by the specified  ID
        /// </summary>
        public async Task<ContractDTO> GetAsync(int contractId)
        {
            Logger.Debug($"CachedContractService: Requesting contract {contractId} from cache");
            // The cache key is per user, but the region key depends on the id alone, so all users'
            // entries for one contract fall in the same region.
            var cacheKey = BuildCacheKeyForContract(contractId);
            var regionKey = BuildRegionKeyForContract(contractId);

            var contract = _cacheProvider.Get<ContractDTO>(cacheKey, regionKey);

            // A null from the provider counts as a miss; the fetched value is then added under the
            // same key and region, so the next call with the same id, broker and role is served
            // from the cache.
            if (contract == null)
            {
                contract = await _contractService.GetAsync(contractId);
                _cacheProvider.Add(cacheKey, contract, regionKey);
            }

            return contract;
        }

        public async Task<ContractFullDTO> GetFullAsync(int contractId)
        {
            Logger.Debug($"CachedContractService: Requesting full contract {contractId} from cache");
            // A distinct key type keeps the full DTO separate from the plain DTO for the same
            // contract, though both sit in the same region from BuildRegionKeyForContract.
            var cacheKey = BuildCacheKeyForFullContract(contractId);
            var regionKey = BuildRegionKeyForContract(contractId);

            var contract = _cacheProvider.Get<ContractFullDTO>(cacheKey, regionKey);

            if (contract == null)
            {
                contract = await _contractService.GetFullAsync(contractId);
                _cacheProvider.Add(cacheKey, contract, regionKey);
            }

            return contract;
        }

        /// <summary>
        /// Finds contracts by the specified criteria
        /// </summary>
        public async Task<ContractSearchResultDTO> FindByCriteriaAsync(ContractSearchCriteriaDTO searchCriteria)
        {
            // Only empty-filter searches are cached; any other criteria always reach the inner
            // service.
            if (!searchCriteria.IsEmptyFilter)
            {
                // the contract should be requested from database
                // it is too complicated to build cache key for such a request

                return await _contractService.FindByCriteriaAsync(searchCriteria);
            }

            // this request can be cached

            Logger.Debug("CachedContractService: Requesting contracts for empty filter");

            // Only the first asset id goes into the key: AssetIds {7, 9} keys as asset 7, and a
            // null or empty array keys as null.
            var assetId = searchCriteria.AssetIds == null || searchCriteria.AssetIds.Length == 0
                ? (int?)null
                : searchCriteria.AssetIds[0];

            // Status is cast to int for the key, so the search key combines asset, status, broker
            // and role.
            var cacheKey = BuildCacheKeyForContracts(assetId, (int)searchCriteria.Status);
            var regionKey = BuildRegionKeyForContracts();

            var contracts = _cacheProvider.Get<ContractSearchResultDTO>(cacheKey, regionKey);

            if (contracts == null)
            {
                contracts = await _contractService.FindByCriteriaAsync(searchCriteria);
                _cacheProvider.Add(cacheKey, contracts, regionKey);
            }

            return contracts;
        }

        /// <summary>
        /// Loads statistical data for contracts
        /// </summary>
        public async Task<ContractStatsDTO> GetStatsByCriteriaAsync(ContractSearchCriteriaDTO searchCriteria)
        {
            // Not cached; every call reaches the inner service.
            return await _contractService.GetStatsByCriteriaAsync(searchCriteria);
        }

        /// <inheritdoc />
        public async Task<IndustryStatsDTO> GetStatsByIndustry(ContractSearchCriteriaDTO searchCriteria)
        {
            return await _contractService.GetStatsByIndustry(searchCriteria);
        }

        /// <inheritdoc />
        public async Task<ContractDTO> UpdateSpaceContractAsync(UpdateSpaceContractRequest request)
        {
            return await _contractService.UpdateSpaceContractAsync(request);
        }

        /// <summary>
        /// Creates new contract
        /// </summary>
        public async Task<DTO.MasterContractAgg.MasterContractDTO> CreateAsync(CreateContractRequest request)
        {
            Logger.Debug("CachedContractService: Creating new  contract");
            return await _contractService.CreateAsync(request);
        }

        #region ICacheDecorated

        /// <summary>
        /// Calculates region key for cache storage
        /// </summary>
        public string CalculateRegionKey(ContractRegionKey regionKey)
        {
            // Each CalculateRegionKey and CalculateCacheKey overload returns the string already
            // held by the key object it is given.
            return regionKey.RegionKey;
        }

        /// <summary>
        /// Calculates the region key for cache storage
        /// </summary>
        public string CalculateRegionKey(ContractsRegionKey regionKey)
        {
            return regionKey.RegionKey;
        }

        /// <summary>
        /// Calculates the cache key for specified parameters
        /// </summary>
        public string CalculateCacheKey(ContractCacheKey cacheKey)
        {
            return cacheKey.CacheKey;
        }

        /// <summary>
        /// Calculates the cache key for specified parameters
        /// </summary>
        public string CalculateCacheKey(ContractSearchCacheKey cacheKey)
        {
            return cacheKey.CacheKey;
        }

        /// <summary>
        /// Given its own name rather than a CalculateCacheKey overload, and used only for
        /// full-contract keys.
        /// </summary>
        public string CalculateFullCacheKey(ContractFullCacheKey cacheKey)
        {
            return cacheKey.CacheKey;
        }

        #endregion

        #region Private Methods

        /// <summary>
        /// The current user's broker and role are added so that entries cached for one user are not
        /// returned to another.
        /// </summary>
        private string BuildCacheKeyForContract(int contractId)
        {
            return CalculateCacheKey(new ContractCacheKey(
                contractId,
                _userContext.BrokerId,
                _userContext.Role));
        }

        private string BuildCacheKeyForContracts(int? assetId, int status)
        {
            return CalculateCacheKey(new ContractSearchCacheKey(
                assetId,
                status,
                _userContext.BrokerId,
                _userContext.Role));
        }

        private string BuildCacheKeyForFullContract(int contractId)
        {
            return CalculateFullCacheKey(new ContractFullCacheKey(
                contractId,
                _userContext.BrokerId,
                _userContext.Role));
        }

        /// <summary>
        /// One region per contract id, shared by the plain and full cache entries for that
        /// contract.
        /// </summary>
        private string BuildRegionKeyForContract(int id)
        {
            return CalculateRegionKey(new ContractRegionKey(id));
        }

        /// <summary>
        /// A single shared region holds every cached search result, whatever the asset, status or
        /// user.
        /// </summary>
        private string BuildRegionKeyForContracts()
        {
            return CalculateRegionKey(new ContractsRegionKey());
        }

        #endregion
    }
}
