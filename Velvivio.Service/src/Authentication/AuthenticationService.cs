/*
 * Signs a user in and supplies authentication tokens, using an online login when the device has
 * internet access and a check against cached credentials otherwise. Token requests first read the
 * cached token. When that token is empty or the cache is bypassed, they log in again with the
 * cached user identity, so silent renewal only works after a successful online login has stored
 * that identity. Each backend login also updates the shared Configuration.IsReadonly flag, which
 * offline logins report back unchanged. Failures during token retrieval come back as a token with
 * an empty value, not as exceptions.
 */
using System;
using System.Threading.Tasks;
using Velvivio.DataSource.Authentication;
using Velvivio.Model.Authentication;
using Velvivio.Resource;
using Velvivio.Service.Cache.Authentication;
using Velvivio.Service.Settings;
using Velvivio.Toolkit;
using Velvivio.Toolkit.Extensions;
using Velvivio.Toolkit.Messaging.Application;
using Velvivio.Toolkit.UserMessage;
using Xamarin.Essentials;

namespace Velvivio.Service.Authentication
{
    public class AuthenticationService : IAuthenticationService
    {
        private readonly IAuthenticationRequest _authenticationRequest;
        private readonly IAuthenticationCacheService _authenticationCacheService;
        private readonly ISettingsService _settingsService;
        private readonly IApplicationMessagingService _applicationMessagingService;
        private readonly IUserMessageManager _userMessageManager;

        public AuthenticationService(IAuthenticationRequest authenticationRequest,
                                     IAuthenticationCacheService authenticationCacheService,
                                     ISettingsService settingsService,
                                     IApplicationMessagingService applicationMessagingService,
                                     IUserMessageManager userMessageManager)
        {
            _authenticationRequest = authenticationRequest;
            _authenticationCacheService = authenticationCacheService;
            _settingsService = settingsService;
            _applicationMessagingService = applicationMessagingService;
            _userMessageManager = userMessageManager;
        }

        /// <summary>
        /// Both Internet and ConstrainedInternet count as online; any other network state falls
        /// back to the cached check. The server URI is read before the branch even though only the
        /// online path uses it.
        /// </summary>
        public async Task<IAuthenticationResult> Login(IUserIdentity userIdentity)
        {
            var serverUri = await _settingsService.GetServerUri();

            if (Connectivity.NetworkAccess.IsIn(NetworkAccess.Internet, NetworkAccess.ConstrainedInternet))
            {
                return await LoginOnline(serverUri, userIdentity);
            }

            return await LoginOffline(userIdentity);
        }

        public async Task<bool> CheckAccess(string token)
        {
            var serverUri = await _settingsService.GetServerUri();

            return await _authenticationRequest.CheckAccess(serverUri, token);
        }

        /// <summary>
        /// Skips the cache to force a backend login and returns true only when the new token value
        /// is non-empty, so a failed login gives false instead of an exception.
        /// </summary>
        public async Task<bool> RenewToken()
        {
            return !(await InternalGetToken(false)).Value.IsNullOrEmpty();
        }

        public async Task<IRegisterResult> Register(IUserRegister userRegister)
        {
            // Registration is sent to Configuration.ProdUrl, not to the server URI from settings
            // that the other calls use.
            return await _authenticationRequest.Register(Configuration.ProdUrl, userRegister);
        }

        public async Task<IAuthenticationToken> GetToken(bool useCachedToken = true)
        {
            return await InternalGetToken(useCachedToken);
        }

        /// <summary>
        /// Yields an empty string when no token could be obtained, because InternalGetToken reports
        /// failure as an empty token.
        /// </summary>
        public async Task<string> GetTokenAsString(bool useCachedToken = true)
        {
            var token = await InternalGetToken(useCachedToken);

            return token.Value;
        }

        #region Get

        /// <summary>
        /// Resolves a token in two stages: the cached token, when allowed and non-empty, or else a
        /// new login with the cached identity, whose token is then cached. Every failure path,
        /// including any exception, returns a token with an empty value, so callers test the value
        /// instead of catching errors.
        /// </summary>
        private async Task<IAuthenticationToken> InternalGetToken(bool useCachedToken)
        {
            try
            {
                /*
                 * Check if cache has a valid token
                 */
                #region Token in cache

                if (useCachedToken)
                {
                    var cachedToken = await _authenticationCacheService.GetToken();
                    if (!cachedToken.Value.IsNullOrEmpty())
                    {
                        return cachedToken;
                    }
                }

                #endregion

                /*
                 * Get token from backend
                 */
                #region Get token from backend

                var serverUri = await _settingsService.GetServerUri();

                // With no stored identity, or with one that fails its own validity check, there
                // are no credentials to log in with, so an empty token is returned without
                // contacting the server.
                var user = await _authenticationCacheService.GetUserIdentity();
                if (user == null)
                {
                    return new AuthenticationToken(string.Empty);
                }

                if (!user.IsValid)
                {
                    return new AuthenticationToken(string.Empty);
                }

                // Authenticate
                var login = await _authenticationRequest.Login(serverUri, user);
                if (!login.IsAuthenticated)
                {
                    return new AuthenticationToken(string.Empty);
                }

                // The old flag is captured before it is overwritten so that a change can be
                // detected. For example, if the flag was false and the server now returns true,
                // listeners are notified and the maintenance-in-progress alert is shown. If it was
                // true and stays true, neither happens.
                var actualReadOnlyState = Configuration.IsReadonly;
                Configuration.IsReadonly = login.IsReadonly;
                if (actualReadOnlyState != login.IsReadonly)
                {
                    _applicationMessagingService.OnUpdateReadonlyModeStatus(this);

                    // Alert
                    if (login.IsReadonly)
                    {
                        _userMessageManager.Dialog.DisplayAlert(AppResources.MaintenanceInProgress, AppResources.YouCanUseVelvivioInReadonlyOnly, AppResources.Ok);
                    }
                    else
                    {
                        _userMessageManager.Dialog.DisplayAlert(AppResources.MaintenanceCompleted, AppResources.YouCanUseVelvivioNormally, AppResources.Ok);
                    }
                }

                var newToken = new AuthenticationToken(login.Token);
                await _authenticationCacheService.SetToken(newToken);

                return newToken;

                #endregion
            }
            catch (Exception)
            {
                return new AuthenticationToken(string.Empty);
            }
        }

        #endregion

        #region Login

        /// <summary>
        /// Unlike InternalGetToken, this method does not catch exceptions from the request, so they
        /// reach the caller of Login. A rejected result is returned as is, and the cached identity
        /// and token stay untouched.
        /// </summary>
        private async Task<IAuthenticationResult> LoginOnline(Uri serverUri, IUserIdentity userIdentity)
        {
            var result = await _authenticationRequest.Login(serverUri, userIdentity);
            if (!result.IsAuthenticated)
            {
                return result;
            }

            // Keep the readonly status
            Configuration.IsReadonly = result.IsReadonly;

            // The identity is stored so that InternalGetToken can log in again later without the
            // user. The token is stored for offline logins and cached reads. This path sets the
            // read-only flag without the notification and alert that InternalGetToken raises on a
            // change.
            await _authenticationCacheService.SetUserIdentity(userIdentity);
            await _authenticationCacheService.SetToken(new AuthenticationToken(result.Token));

            return result;
        }

        /// <summary>
        /// Accepts the user offline only when a non-empty token is cached and the supplied identity
        /// equals the cached one. On success it reuses that cached token and the current read-only
        /// flag.
        /// </summary>
        private async Task<IAuthenticationResult> LoginOffline(IUserIdentity userIdentity)
        {
            var token = await _authenticationCacheService.GetToken();
            if (token.Value.IsNullOrEmpty())
            {
                return AuthenticationResult.CreateOnError(AppResources.UnableAuthenticateOffline);
            }

            var user = await _authenticationCacheService.GetUserIdentity();
            if (!userIdentity.Equals(user))
            {
                return AuthenticationResult.CreateOnError(AppResources.UnableAuthenticateOffline);
            }

            return AuthenticationResult.CreateOnSuccess(Configuration.IsReadonly, token.Value);
        }

        #endregion
    }
}
