/*
 * Base for the cache-key classes: each subclass supplies Prefix, and CacheKey appends the user's
 * broker, role and the UTC day.
 */
using System;

namespace Melvanex.Application.Services.Cache
{
    public abstract class CacheKeyBase : ICacheKey
    {
        protected readonly int? UserBrokerId;
        protected readonly int? UserRoleId;

        protected CacheKeyBase(int? userBrokerId, int? userRoleId)
        {
            UserBrokerId = userBrokerId;
            UserRoleId = userRoleId;
        }

        public string CacheKey
        {
            get
            {
                // Rebuilt on every read, so the key changes at UTC midnight; null ids print as
                // empty, e.g. "cities_broker__role_4_" followed by yy-MM-dd.
                return $"{Prefix}_broker_{UserBrokerId}_role_{UserRoleId}_{DateTime.UtcNow:yy-MM-dd}";
            }
        }

        protected abstract string Prefix { get; }
    }
}
