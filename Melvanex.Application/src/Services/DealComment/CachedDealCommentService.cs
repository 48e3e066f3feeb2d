/*
 * Caches pages of a deal's comments in front of DealCommentService, which it holds by its concrete
 * type and calls only on a cache miss. Each read builds a cache key from the deal, offset, count
 * and current user. It builds a region key from the deal alone, so every cached page of one deal
 * falls in one region. Creates go straight to the inner service and touch no cache entry here.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using Melvanex.Application.Context;
using Melvanex.Application.DTO.DealAgg;
using Melvanex.Application.Services.Cache;
using Melvanex.Application.Services.Cache.Regions;
using Melvanex.DataAccess.Repositories.DealAgg;
using Melvanex.Infrastructure.Cache.Base;
using Melvanex.Infrastructure.Logging;
using Melvanex.Infrastructure.Logging.Base;

namespace Melvanex.Application.Services.DealComment
{
    public class CachedDealCommentService : IDealCommentService, ICacheDecorated<DealCommentRegionKey, DealCommentsCacheKey>
    {
        private readonly IAppCacheProvider _cacheProvider;
        private readonly DealCommentService _commentService;
        private readonly IUserContext<int> _userContext;
        private static readonly ILogger Logger = LoggerFactory.CreateLog();


        public CachedDealCommentService(IAppCacheProvider cacheProvider, DealCommentService commentService, IUserContext<int> userContext)
        {
            _cacheProvider = cacheProvider;
            _commentService = commentService;
            _userContext = userContext;
        }

        public async Task<DealCommentDTO> CreateAsync(DealCommentRequest request)
        {
            return await _commentService.CreateAsync(request);
        }

        public async Task<IEnumerable<DealCommentDTO>> FindByDealIdAsync(int dealId, int offset, int count)
        {
            Logger.Debug($"CachedDealCommentService: Requesting comments for deal {dealId} from cache");
            string cacheKey = BuildCacheKeyForCommentsByDeal(dealId, offset, count);
            string regionKey = BuildRegionKeyForDeal(dealId);
            IEnumerable<DealCommentDTO> dealComments = _cacheProvider.Get<IEnumerable<DealCommentDTO>>(cacheKey, regionKey);
            // On a miss the inner service does its deal lookup and ListComments check before the
            // page is stored. A hit skips both, but the per-user key means only this same user
            // could have filled it.
            if (dealComments == null)
            {
                dealComments = await _commentService.FindByDealIdAsync(dealId, offset, count);
                _cacheProvider.Add(cacheKey, dealComments, regionKey);
            }
            return dealComments;           
        }

        public string CalculateCacheKey(DealCommentsCacheKey cacheKey)
        {
            return cacheKey.CacheKey;
        }

        public string CalculateRegionKey (DealCommentRegionKey regionKey)
        {
            return regionKey.RegionKey;
        }

        private string BuildCacheKeyForCommentsByDeal(int dealId, int offset, int count)
        {
            // DealCommentsCacheKey gives its base no broker or role, so this user suffix is what
            // keeps callers apart. For example, deal 7, offset 0, count 20 and user 42 give the
            // base CacheKey built from prefix deal_comments_7_offset_0_count_20, followed by
            // _user_42.
            return $"{CalculateCacheKey(new DealCommentsCacheKey(dealId, offset, count))}_user_{_userContext.UserId}";
        }

        private string BuildRegionKeyForDeal(int dealId)
        {
            return CalculateRegionKey(new DealCommentRegionKey(dealId));
        }
    }
}
