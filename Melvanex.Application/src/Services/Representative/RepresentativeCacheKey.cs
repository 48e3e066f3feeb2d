/*
 * Identifies one cached representative of a client. Representative 7 of client 3 gives the prefix
 * repr_7_client_3, and the user's broker id and role go to the base.
 */
using Melvanex.Application.Services.Cache;

namespace Melvanex.Application.Services.Representative
{
    public class RepresentativeCacheKey : CacheKeyBase
    {
        private readonly int _clientId;
        private readonly int _id;

        protected override string Prefix => $"repr_{_id}_client_{_clientId}";

        public RepresentativeCacheKey(int clientId, int id, int? userBrokerId, int? userRoleId) : base(userBrokerId, userRoleId)
        {
            _clientId = clientId;
            _id = id;
        }
    }
}
