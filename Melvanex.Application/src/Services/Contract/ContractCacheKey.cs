using Melvanex.Application.Services.Cache;

namespace Melvanex.Application.Services.Contract
{
    /// <summary>
    /// Represents the contact cache key 
    /// </summary>
    public class ContractCacheKey : CacheKeyBase
    {
        private readonly int _id;

        /// <summary>
        /// Initializes a new instance of the <see cref="ContractCacheKey"/> class
        /// </summary>
        public ContractCacheKey(int id, int? userBrokerId, int? userRoleId) : base(userBrokerId, userRoleId)
        {
            // The id goes into the prefix, for example "contract_42"; the broker and role are
            // added by the base class.
            _id = id;
        }

        /// <inheritdoc />
        protected override string Prefix => $"contract_{_id}";
    }
}
