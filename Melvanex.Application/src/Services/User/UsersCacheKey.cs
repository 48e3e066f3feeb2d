/*
 * Cache key for user lists: the prefix carries the requested broker filter, empty when null, and
 * the caller's broker id and role go to the base.
 */
using Melvanex.Application.Services.Cache;

namespace Melvanex.Application.Services.User
{
    public class UsersCacheKey : CacheKeyBase
    {
        private readonly int? _brokerId;

        protected override string Prefix => $"users_broker_{_brokerId}";

        public UsersCacheKey(
            int? brokerId,
            int? userBrokerId,
            int? userRoleId)
            : base(userBrokerId, userRoleId)
        {
            _brokerId = brokerId;
        }
    }
}
