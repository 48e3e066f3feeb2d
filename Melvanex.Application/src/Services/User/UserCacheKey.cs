/*
 * Cache key for one user, e.g. id 42 gives prefix "user_42"; broker and role ids go to the base.
 */
using Melvanex.Application.Services.Cache;

namespace Melvanex.Application.Services.User
{
    public class UserCacheKey : CacheKeyBase
    {
        private readonly int _id;

        public UserCacheKey(int id, int? userBrokerId, int? userRoleId) : base(userBrokerId, userRoleId)
        {
            _id = id;
        }

        protected override string Prefix => $"user_{_id}";
    }
}
