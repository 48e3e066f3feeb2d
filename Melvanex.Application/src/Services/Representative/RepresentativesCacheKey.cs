/*
 * Identifies the cached list of all representatives of one client. Client 3 gives the prefix
 * reprs_client_3, which differs from single-entry prefixes.
 */
using Melvanex.Application.Services.Cache;

namespace Melvanex.Application.Services.Representative
{
    public class RepresentativesCacheKey : CacheKeyBase
    {
        private readonly int _clientId;

        protected override string Prefix => $"reprs_client_{_clientId}";
        public RepresentativesCacheKey(int clientId, int? userBrokerId, int? userRoleId) : base(userBrokerId, userRoleId)
        {
            _clientId = clientId;
        }
    }
}
