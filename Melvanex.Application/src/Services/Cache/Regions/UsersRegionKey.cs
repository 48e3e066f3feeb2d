/*
 * Fixed "users" region, cleared when a user is created or changed.
 */
namespace Melvanex.Application.Services.Cache.Regions
{
    public class UsersRegionKey : IRegionKey
    {
        public string RegionKey
        {
            get { return "users"; }
        }
    }
}
