/*
 * Wraps a UserService so user reads go through an application cache. Single-user and user-list
 * lookups check the cache first and, on a miss, load from the wrapped service and store the
 * result. Each entry is keyed by the requested data plus the calling user's broker id and role
 * from the user context, and is grouped under a region per user id or one shared region for lists.
 * Creates and updates write the returned DTO back under the current caller's key, while search and
 * the password and invitation operations pass straight through without caching.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Melvanex.Application.Context;
using Melvanex.Application.DTO.UserAgg;
using Melvanex.Application.DTO.UserInvitationHistoryAgg;
using Melvanex.Application.Services.Cache;
using Melvanex.Application.Services.Cache.Regions;
using Melvanex.Infrastructure.Cache.Base;
using Melvanex.Infrastructure.Logging.Base;

namespace Melvanex.Application.Services.User
{
    
    public class CachedUserService
        : IUserService,
            ICacheDecorated<UserRegionKey, UserCacheKey>,
            ICacheDecorated<UsersRegionKey, UsersCacheKey>
    {
        /// <summary>
        /// One logger shared by all instances, used only for debug tracing.
        /// </summary>
        private static readonly ILogger Logger = LoggerFactory.CreateLog();
        private readonly IAppCacheProvider _cacheProvider;
        private readonly UserService _userService;
        /// <summary>
        /// Read on every key build, so a cached entry is only found again by callers with the same
        /// broker id and role.
        /// </summary>
        private readonly IUserContext<int> _userContext;

        public CachedUserService(
            IAppCacheProvider cacheProvider,
            UserService userService,
            IUserContext<int> userContext)
        {
            _cacheProvider = cacheProvider;
            _userService = userService;
            _userContext = userContext;
        }

        public async Task<UserDTO> CreateUserAsync(CreateUserRequest request)
        {
            Logger.Debug($"CachedUserService: Creating new user {request}");

            var dto = await _userService.CreateUserAsync(request);
            Logger.Debug($"CachedUserService: Storing newly created user {dto.Id} to cache");
            
            // Seeds the cache so a later GetUserAsync from a caller with the same broker id and
            // role is served without reaching the wrapped service; list entries in the users
            // region are left as they are.
            _cacheProvider.Add(BuildCacheKeyForUser(dto.Id), dto, BuildRegionKeyForUser(dto.Id));

            return dto;
        }

        public async Task<IEnumerable<UserDTO>> GetUsersAsync(int? brokerId)
        {
            Logger.Debug("CachedUserService: Requesting users from cache");
            
            var cacheKey = BuildCacheKeyForAllUsers(brokerId);
            var regionKey = BuildRegionKeyForAllUsers();
            
            // A null result counts as a miss: the list is then fetched for the requested broker
            // filter and stored under the same key and region, so later calls with that filter and
            // caller context skip the wrapped service.
            var dtos = _cacheProvider.Get<IEnumerable<UserDTO>>(cacheKey, regionKey);
            if (dtos == null)
            {
                dtos = await _userService.GetUsersAsync(brokerId);
                _cacheProvider.Add(cacheKey, dtos, regionKey);
            }
            
            return dtos;
        }
        
        public async Task<UserDTO> GetUserAsync(int id)
        {
            Logger.Debug($"CachedUserService: Requesting user {id} from cache");
            
            var cacheKey = BuildCacheKeyForUser(id);
            var regionKey = BuildRegionKeyForUser(id);

            // Same read-through pattern as GetUsersAsync, keyed by user id instead of the broker
            // filter.
            var dto = _cacheProvider.Get<UserDTO>(cacheKey, regionKey);
            if (dto == null)
            {
                dto = await _userService.GetUserAsync(id);
                _cacheProvider.Add(cacheKey, dto, regionKey);
            }
            
            return dto;
        }
        
        public async Task<IEnumerable<UserDTO>> SearchUsers(string name, int? brokerId = null)
        {
            //Not caching here
            return await _userService.SearchUsers(name, brokerId);
        }
        
        // Update
        public async Task<UserDTO> UpdateUserAsync (UpdateUserRequest request)
        {
            Logger.Debug($"CachedUserService: Updating async user {request}");

            var dto = await _userService.UpdateUserAsync(request);

            Logger.Debug($"CachedUserService: Saving updated user {dto.Id} to cache");
            // The update delegate ignores the cached value and returns the fresh DTO, so an
            // existing entry under this caller's key is overwritten and a missing one is added.
            _cacheProvider.AddOrUpdate(
                BuildCacheKeyForUser(dto.Id),
                BuildRegionKeyForUser(dto.Id),
                (object)dto,
                value =>
                {
                    //Nothing here. Just replace with new one everytime
                    return dto;
                });

            return dto;
        }

        // ChangePassword
        public async Task ChangePassword(ChangePasswordRequest request)
        {
            // These password and invitation operations delegate directly and never read or write
            // the cache.
            await _userService.ChangePassword(request);
        }

        // SendResetPasswordLinkAsync
        public async Task SendResetPasswordLinkAsync(SendResetPasswordRequest request)
        {
            await _userService.SendResetPasswordLinkAsync(request);
        }

        // CheckResetPasswordTokenAsync
        public async Task CheckResetPasswordTokenAsync(CheckResetPasswordTokenRequest request)
        {
            await _userService.CheckResetPasswordTokenAsync(request);
        }
        
        // ResetPasswordAsync
        public async Task ResetPasswordAsync(ResetPasswordRequest request)
        {
            await _userService.ResetPasswordAsync(request);
        }

        // ResendInvitationAsync
        public async Task<UserInvitationHistoryItemDTO> ResendInvitationAsync(int userId)
        {
            return await _userService.ResendInvitationAsync(userId);
        }

        // GetInvitationsAsync
        public async Task<UserInvitationHistoryDTO> GetInvitationsAsync(int userId)
        {
            return await _userService.GetInvitationsAsync(userId);
        }

        #region ICacheDecorated implementation

        // Services
        public string CalculateRegionKey(UserRegionKey regionKey)
        {
            // Each key object already carries its finished string, so these calculate methods only
            // unwrap it.
            return regionKey.RegionKey;
        }

        public string CalculateCacheKey(UserCacheKey cacheKey)
        {
            return cacheKey.CacheKey;
        }

        public string CalculateRegionKey(UsersRegionKey regionKey)
        {
            return regionKey.RegionKey;
        }

        public string CalculateCacheKey(UsersCacheKey cacheKey)
        {
            return cacheKey.CacheKey;
        }

        #endregion
        
        private string BuildCacheKeyForUser(int userId)
        {
            // Combines the target user id with the caller's broker id and role, so two callers
            // with different roles get separate entries for the same user.
            return CalculateCacheKey(new UserCacheKey(
                userId, 
                _userContext.BrokerId,
                _userContext.Role));
        }
        
        private string BuildCacheKeyForAllUsers(int? brokerId)
        {
            return CalculateCacheKey(new UsersCacheKey(
                brokerId, 
                _userContext.BrokerId,
                _userContext.Role));
        }
        
        private string BuildRegionKeyForUser(int userId)
        {
            return CalculateRegionKey(new UserRegionKey(userId));
        }
        
        /// <summary>
        /// Takes no arguments because all list results share one region; only the cache key
        /// separates them by broker filter.
        /// </summary>
        private string BuildRegionKeyForAllUsers()
        {
            return CalculateRegionKey(new UsersRegionKey());
        }
    }
}
