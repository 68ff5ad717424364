/*
 * Keeps the local user cache in step with the server. UpdateCache stores users changed since
 * fromDate and records the server's latest update time. SetConnectedUser stores the given user's
 * id as the connected user.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using Velvivio.DataSource.Cache.User;
using Velvivio.DataSource.User;
using Velvivio.Model.User;
using Velvivio.Model.User.Raw;
using Velvivio.Service.Settings;

namespace Velvivio.Service.Cache.User
{
    public class UserCacheService : CacheServiceBase<UserMetadataRaw>, IUserCacheService
    {
        private readonly IUserRequest _userRequest;

        private readonly IUserCache _userCache;

        public UserCacheService(IUserRequest userRequest, IUserCache userCache, ISettingsService settingsService)
            : base(userCache, settingsService)
        {
            _userRequest = userRequest;
            _userCache   = userCache;
        }

        /// <summary>
        /// Only the user's Id is stored, as a string; user must not be null.
        /// </summary>
        public async Task SetConnectedUser(IUser user)
        {
            var connectedUser = new ConnectedUserRaw
            {
                UserId = user.Id.ToString()
            };
            await _userCache.InsertConnectedUser(connectedUser);
        }

        protected override async Task<bool> UpdateCache(Uri serverUri, DateTime fromDate)
        {
            var dataAwait = await _userRequest.Get(serverUri, fromDate);
            if (dataAwait.IsLeft)
            {
                return false;
            }

            var data = dataAwait.R;
            // An empty list counts as success but leaves the metadata untouched, so the stored
            // timestamp moves only when users were received.
            if (!data.Users.Any())
            {
                return true;
            }

            // Each user is converted with ToRaw, and the list is built in full before the single
            // Insert call.
            await _userCache.Insert(data.Users.Select(u => u.ToRaw())
                                       .ToList());

            await UpdateMetadataCache(data.LatestUpdatedDate);

            return true;
        }
    }
}
