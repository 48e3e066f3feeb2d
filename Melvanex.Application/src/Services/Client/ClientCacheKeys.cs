/*
 * Defines the cache key types for clients: one for a full client, one for a single client and one
 * for a broker's client list. Each builds its prefix from an id and passes the user's broker id
 * and role to CacheKeyBase.
 */
using Melvanex.Application.Context;
using Melvanex.Application.DTO.ClientAgg;
using Melvanex.Application.Services.Cache;
using Melvanex.Application.Services.Cache.Regions;
using Melvanex.DataAccess.ServiceAgents.File;
using Melvanex.Infrastructure.Cache.Base;
using Melvanex.Infrastructure.Logging.Base;

namespace Melvanex.Application.Services.Client
{
    public class FullClientCacheKey : CacheKeyBase
    {
        private readonly int _clientId;

        /// <summary>
        /// The "fullclient_" and "client_" prefixes keep two entries for the same client apart, so
        /// client 3 yields "fullclient_3" here and "client_3" in ClientCacheKey.
        /// </summary>
        protected override string Prefix => $"fullclient_{_clientId}";

        public FullClientCacheKey(int clientId, int? userBrokerId, int? userRoleId)
            : base(userBrokerId, userRoleId)
        {
            _clientId = clientId;
        }
    }

    public class ClientCacheKey : CacheKeyBase
    {
        private readonly int _clientId;

        protected override string Prefix => $"client_{_clientId}";

        public ClientCacheKey(int clientId, int? userBrokerId, int? userRoleId)
            : base(userBrokerId, userRoleId)
        {
            _clientId = clientId;
        }
    }

    public class ClientsCacheKey : CacheKeyBase
    {
        private readonly int? _brokerId;

        /// <summary>
        /// The broker id is nullable, and a null value interpolates as empty text, which yields
        /// "clients_broker_".
        /// </summary>
        protected override string Prefix => $"clients_broker_{_brokerId}";

        public ClientsCacheKey(int? brokerId, int? userBrokerId, int? userRoleId)
            : base(userBrokerId, userRoleId)
        {
            _brokerId = brokerId;
        }
    }
}
