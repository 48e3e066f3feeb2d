using System.Collections.Generic;
using System.Threading.Tasks;
using Melvanex.Application.Context;
using Melvanex.Application.DTO.ContractCommentAgg;
using Melvanex.Application.Services.Cache;
using Melvanex.Application.Services.Cache.Regions;
using Melvanex.DataAccess.Repositories.DealAgg;
using Melvanex.Infrastructure.Cache.Base;
using Melvanex.Infrastructure.Logging;
using Melvanex.Infrastructure.Logging.Base;

namespace Melvanex.Application.Services.ContractComment
{
    /// <summary>
    /// Cache decorator for master-contract comments. Reads are cached per broker, role, contract
    /// and page. Creates pass straight through.
    /// </summary>
    public class CachedContractCommentService : IContractCommentService,
        ICacheDecorated<ContractCommentRegionKey, ContractCommentsCacheKey>
    {
        private readonly IAppCacheProvider _cacheProvider;
        private readonly ContractCommentService _commentService;
        private readonly IUserContext<int> _userContext;
        private static readonly ILogger Logger = LoggerFactory.CreateLog();


        public CachedContractCommentService(IAppCacheProvider cacheProvider, ContractCommentService commentService, IUserContext<int> userContext)
        {
            _cacheProvider = cacheProvider;
            _commentService = commentService;
            _userContext = userContext;
        }

        public async Task<ContractCommentDto> CreateAsync(ContractCommentRequest request)
        {
            // The cache is not updated or cleared here.
            return await _commentService.CreateAsync(request);
        }


        public async Task<IEnumerable<ContractCommentSearchItemDto>> FindByContractIdAsync(int contractId, int offset, int count)
        {
            Logger.Debug($"CachedContractCommentService: Requesting comments for master contract {contractId} from cache");
            string cacheKey = BuildCacheKeyForCommentsByContract(contractId, offset, count);
            string regionKey = BuildRegionKeyForMasterContract(contractId);
            // A null result means a miss. A cached empty list is returned as a hit.
            IEnumerable<ContractCommentSearchItemDto> contractComments = _cacheProvider.Get<IEnumerable<ContractCommentSearchItemDto>>(cacheKey, regionKey);
            if (contractComments == null)
            {
                // The inner service runs only on a miss; a cached page was filled by a caller of
                // the same broker and role.
                contractComments = await _commentService.FindByContractIdAsync(contractId, offset, count);
                _cacheProvider.Add(cacheKey, contractComments, regionKey);
            }
            return contractComments;           
        }

        public string CalculateCacheKey(ContractCommentsCacheKey cacheKey)
        {
            return cacheKey.CacheKey;
        }

        public string CalculateRegionKey (ContractCommentRegionKey regionKey)
        {
            return regionKey.RegionKey;
        }

        private string BuildCacheKeyForCommentsByContract(int contractId, int offset, int count)
        {
            // The key varies by the user's broker and role, not by the user. Users of the same
            // broker and role share cached pages.
            return CalculateCacheKey(new ContractCommentsCacheKey(_userContext.BrokerId, _userContext.Role, contractId, offset, count));
        }

        private string BuildRegionKeyForMasterContract(int contractId)
        {
            // One region per master contract, so all of its cached pages can be cleared together.
            return CalculateRegionKey(new ContractCommentRegionKey(contractId));
        }
    }
}
