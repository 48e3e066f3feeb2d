/*
 * Builds the cache key for one full contract, so the key differs for each contract id while the
 * user broker and role go to the base key.
 */
namespace Melvanex.Application.Services.Contract
{
    public class ContractFullCacheKey : Melvanex.Application.Services.Cache.CacheKeyBase
    {
        private readonly int _id;

        /// <summary>
        /// For id 42 the prefix is "fullcontract_42".
        /// </summary>
        protected override string Prefix => $"fullcontract_{_id}";

        public ContractFullCacheKey(int id, int? userBrokerId, int? userRoleId) : base(userBrokerId, userRoleId)
        {
            _id = id;
        }
    }
}
