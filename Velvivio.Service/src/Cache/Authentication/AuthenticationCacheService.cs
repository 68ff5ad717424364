/*
 * Persists the signed-in user's identity and the current authentication token in a key-value cache
 * under two fixed keys. AuthenticationService uses them to reuse the token, log in again silently
 * or check credentials offline.
 */
using System;
using System.Threading.Tasks;
using Velvivio.DataSource.Cache;
using Velvivio.Model.Authentication;

namespace Velvivio.Service.Cache.Authentication
{
    public class AuthenticationCacheService : IAuthenticationCacheService
    {
        private readonly IAkavacheCache _akavacheCache;

        public AuthenticationCacheService(IAkavacheCache akavacheCache)
        {
            _akavacheCache = akavacheCache;
        }

        public async Task SetUserIdentity(IUserIdentity userIdentity)
        {
            // The cast needs the concrete UserIdentity type; passing any other IUserIdentity
            // implementation throws InvalidCastException.
            await _akavacheCache.InsertObject("USER_IDENTITY", (UserIdentity)userIdentity);
        }

        public async Task<IUserIdentity> GetUserIdentity()
        {
            // Unlike GetToken, this method does not catch read failures;
            // AuthenticationService.InternalGetToken handles them.
            return await _akavacheCache.GetObject<UserIdentity>("USER_IDENTITY");
        }

        public async Task ClearUserIdentity()
        {
            await _akavacheCache.InvalidateObject<UserIdentity>("USER_IDENTITY");
        }

        public async Task SetToken(IAuthenticationToken token)
        {
            var expiration = TimeSpan.FromTicks(DateTime.Now.AddHours(23).Ticks);
            await _akavacheCache.InsertObject("TOKEN", (AuthenticationToken)token, expiration);
        }

        /// <summary>
        /// A missing or unreadable entry becomes a token with an empty value, which
        /// AuthenticationService treats as having no token.
        /// </summary>
        public async Task<IAuthenticationToken> GetToken()
        {
            try
            {
                return await _akavacheCache.GetObject<AuthenticationToken>("TOKEN");
            }
            catch (Exception)
            {
                return new AuthenticationToken(string.Empty);
            }
        }

        public async Task ClearToken()
        {
            await _akavacheCache.InvalidateString("TOKEN");
        }
    }
}
