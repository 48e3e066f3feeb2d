using Melvanex.Application.Services.Cache;

namespace Melvanex.Application.Services.ContractComment
{
    /// <summary>
    /// Cache key for one page of a master contract's comments. The broker and the role are passed
    /// to the base.
    /// </summary>
    public class ContractCommentsCacheKey : CacheKeyBase
    {
        private readonly int _masterContractId;
        private readonly int _offset;
        private readonly int _count;

        protected override string Prefix
        {
            // For example, contract 12, offset 0 and count 50 give
            // "contract_comments_12_offset_0_count_50".
            get { return $"contract_comments_{_masterContractId}_offset_{_offset}_count_{_count}"; }
        }

        /// <summary>
        /// The broker can be null. How the base uses it is decided in CacheKeyBase.
        /// </summary>
        public ContractCommentsCacheKey(int? brokerId, int? userRoleId, int masterContractId, int offset, int count) 
            : base(brokerId, userRoleId)
        {
            _masterContractId = masterContractId;
            _offset = offset;
            _count = count;
        }
    }  
}
