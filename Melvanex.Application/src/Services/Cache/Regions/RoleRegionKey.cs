/*
 * Names one role's region, e.g. role 5 gives "role_5"; the id cannot change after construction.
 */
namespace Melvanex.Application.Services.Cache.Regions
{
    public class RoleRegionKey : IRegionKey
    {
        public int RoleId { get; }

        public RoleRegionKey(int roleId)
        {
            RoleId = roleId;
        }

        public string RegionKey
        {
            get { return $"role_{RoleId}"; }
        }
    }
}
