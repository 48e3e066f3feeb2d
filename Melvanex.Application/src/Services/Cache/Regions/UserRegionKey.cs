/*
 * Names one user's region, e.g. user 6 gives "user_6", cleared by CacheService on user changes.
 */
namespace Melvanex.Application.Services.Cache.Regions
{
    public class UserRegionKey : IRegionKey
    {
        public int UserId { get; }

        public UserRegionKey(int userId)
        {
            UserId = userId;
        }

        public string RegionKey
        {
            get { return $"user_{UserId}"; }
        }
    }
}
