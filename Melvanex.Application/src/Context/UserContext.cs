/*
 * Exposes the signed-in user of the current HTTP request and data derived from it. UserId reads
 * the identity from the HttpContext, and User loads the matching record through the user
 * repository. Role, BrokerId, Broker and LocaleId are read off that record, with Broker fetched
 * through the broker repository.
 */
using System.Web;
using Microsoft.AspNet.Identity;
using Melvanex.DataAccess.Repositories.BrokerAgg;
using Melvanex.DataAccess.Repositories.UserAgg;
using Melvanex.Domain.Aggregates.BrokerAgg;
using Melvanex.Domain.Aggregates.LocaleAgg;
using Melvanex.Domain.Aggregates.UserAgg;


namespace Melvanex.Application.Context
{
    public class UserContext : IUserContext<int>
    {
        private readonly HttpContext _httpContext;
        private readonly IUserRepository _userRepository;
        private readonly IBrokerRepository _brokerRepository;

        /// <summary>
        /// -1 means no user id is known yet. It is replaced only when the request is authenticated,
        /// and the id is then kept for the life of this instance.
        /// </summary>
        private int _currentUserId = -1;
        private Broker _broker;

        public int UserId
        {
            get
            {
                if (_currentUserId != -1)
                    return _currentUserId;
                if (_httpContext.User.Identity.IsAuthenticated)
                    _currentUserId = _httpContext.User.Identity.GetUserId<int>();
                return _currentUserId;
            }
        }

        public bool IsAuthenticated => _httpContext.User.Identity.IsAuthenticated;
        
        /// <summary>
        /// Queries the repository on every read, and Role, BrokerId, Broker and LocaleId each read
        /// it again.
        /// </summary>
        public User User => UserId != -1 ? _userRepository.FindById(UserId) : null;
        
        public int? Role => User?.RoleId;

        public Broker Broker
        {
            get
            {
                if (User?.BrokerId == null)
                {
                    return null;
                }

                //Lazy loading/caching
                if (_broker == null)
                {
                   // Loaded on the first access where the user has a broker id, then returned from
                   // the field on later reads.
                   _broker = _brokerRepository.FindById((User?.BrokerId).Value);
                }

                return _broker;
            }
        }

        public int? BrokerId => User?.BrokerId;

        /// <summary>
        /// Falls back to English when no user is signed in.
        /// </summary>
        public int LocaleId => User?.LocaleId ?? (int)Locales.English;

        public UserContext(IUserRepository userRepository, IBrokerRepository brokerRepository, HttpContext context)
        {
            _userRepository   = userRepository;
            _brokerRepository = brokerRepository;
            _httpContext      = context;
        }
    }
}
