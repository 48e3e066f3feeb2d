/*
 * Keys the city list with the fixed prefix "cities", so it varies only by user broker, role and
 * UTC day.
 */
using Melvanex.Application.Services.Cache;

namespace Melvanex.Application.Services.Asset
{
    public class CitySearchCacheKey : CacheKeyBase
    {
        public CitySearchCacheKey(int? userBrokerId, int? userRoleId)
            : base(userBrokerId, userRoleId)
        {
        }

        protected override string Prefix
        {
            get { return "cities"; }
        }
    }
}
