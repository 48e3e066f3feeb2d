/*
 * Builds the cache key for one page of a deal's comments from the deal id, offset and count.
 * Broker and role are passed to the base as null, so any per-user part must be added by the
 * caller.
 */
using Melvanex.Application.Services.Cache;

namespace Melvanex.Application.Services.DealComment
{
    public class DealCommentsCacheKey : CacheKeyBase
    {
        private readonly int _dealId;
        private readonly int _offset;
        private readonly int _count;

        protected override string Prefix
        {
            get { return $"deal_comments_{_dealId}_offset_{_offset}_count_{_count}"; }
        }

        public DealCommentsCacheKey(int dealId, int offset, int count) 
            : base(default(int?), default(int?))
        {
            _dealId = dealId;
            _offset = offset;
            _count = count;
        }
    }  
}
