/*
 * Sends login, registration and access-check requests to a server over HTTP with JSON bodies, and
 * turns the replies into result objects. Login runs inside TryExecuteRequest, which can check
 * network and host reachability first and turns any exception into an error result. Register does
 * the same checks inline. CheckAccess does neither and returns false on any failure. Each call
 * builds and disposes its own HTTP client from the injected factory, with the configured timeout
 * and a JSON Accept header.
 */
using System;
using System.Net.Http.Headers;
using System.Threading.Tasks;
using Velvivio.Model.Authentication;
using Velvivio.Model.Authentication.Json;
using Velvivio.Resource;
using Velvivio.Toolkit;
using Velvivio.Toolkit.Extensions;
using Velvivio.Toolkit.Http;
using Velvivio.Toolkit.Http.Factory;
using Velvivio.Toolkit.Network;
using Newtonsoft.Json;
using Xamarin.Essentials;

namespace Velvivio.DataSource.Authentication
{
    public class AuthenticationRequest : IAuthenticationRequest
    {
        private readonly IHttpClientFactory _httpClientFactory;
        /// <summary>
        /// The injected instance is used only for the host reachability probe; the network-access
        /// test reads the static Connectivity class instead.
        /// </summary>
        private readonly IConnectivity _connectivity;

        public AuthenticationRequest(IHttpClientFactory httpClientFactory, IConnectivity connectivity)
        {
            _httpClientFactory = httpClientFactory;
            _connectivity = connectivity;
        }

        public async Task<IAuthenticationResult> Login(Uri serverUri, IUserIdentity userIdentity)
        {
            // Passing false skips the network and host checks, so login goes straight to the
            // request; connection failures then come back as exception messages from the catch in
            // TryExecuteRequest.
            var requestResult = await TryExecuteRequest(serverUri, false, async () =>
            {
                var jsonPostContent = userIdentity.ToJson();
                // An empty serialised identity fails before any HTTP call is made.
                if (jsonPostContent.IsNullOrEmpty())
                    return RequestResult.CreateOnError(AppResources.RequestAuthenticationFailed);

                using (var httpClient = _httpClientFactory.Create(serverUri))
                {
                    httpClient.Timeout = Configuration.RequestTimeout;
                    httpClient.AddAccept("application/json");

                    using (var response = await httpClient.PostAsync("command/auth/mobile/login", jsonPostContent).ConfigureAwait(false))
                    {
                        if (response.IsSuccessStatusCode)
                        {
                            var authenticationJson = await response.Content.ReadAs<HttpResult<AuthenticationJson>>().ConfigureAwait(false);
                            // A reply counts as logged in only with a success flag and a non-empty
                            // token; a successful body that has neither a token nor an error
                            // message falls through to the reason phrase below.
                            if (IsAuthenticated(authenticationJson))
                            {
                                return RequestResult.CreateOnSuccess(authenticationJson.Data.IsReadonly, authenticationJson.Data.Token);
                            }
                            if (!authenticationJson.Error.IsNullOrEmpty())
                            {
                                return RequestResult.CreateOnError(authenticationJson.Error);
                            }
                        }

                        // Reached on a non-success status, or on a success status whose body is
                        // neither authenticated nor carries an error text.
                        return RequestResult.CreateOnError(response.ReasonPhrase);
                    }
                }
            });
            return AuthenticationResult.FromRequestResult(requestResult);
        }

        public async Task<IRegisterResult> Register(Uri serverUri, IUserRegister userRegister)
        {
            // Network access must be Internet or ConstrainedInternet; any other state fails before
            // the reachability probe runs.
            if (!Connectivity.NetworkAccess.IsIn(NetworkAccess.Internet, NetworkAccess.ConstrainedInternet))
                return RegisterResult.CreateOnError(AppResources.NetworkUnavailable);

            if (!await _connectivity.IsRemoteReachable(serverUri))
                return RegisterResult.CreateOnError(AppResources.HostnameUnreachable);

            try
            {
                var postContent = userRegister.ToJson();
                if (postContent.IsNullOrEmpty())
                    return RegisterResult.CreateOnError(AppResources.RequestAuthenticationFailed);

                using (var httpClient = _httpClientFactory.Create(serverUri))
                {
                    // Only registration sets an Origin header, using the full server address as a
                    // string.
                    httpClient.SetOrigin(serverUri.ToString());
                    httpClient.Timeout = Configuration.RequestTimeout;
                    httpClient.AddAccept("application/json");

                    using (var response = await httpClient.PostAsync("command/auth/register", postContent).ConfigureAwait(false))
                    {
                        if (!response.IsSuccessStatusCode)
                            return RegisterResult.CreateOnError(response.ReasonPhrase);

                        var json = await response.Content.ReadAs<HttpResult<RegisterJson>>().ConfigureAwait(false);
                        if (json.IsSuccess)
                            return RegisterResult.CreateOnSuccess(json.Data.SuccessMessage);

                        // A body status of 423 maps to a maintenance message instead of the
                        // server's error text.
                        if (json.Status == 423)
                            return RegisterResult.CreateOnError(AppResources.RegistrationAttemptedDuringMaintenance);

                        return RegisterResult.CreateOnError(json.Error);
                    }
                }
            }
            catch (Exception ex)
            {
                // Failures while serialising, sending or reading become an error result carrying
                // the exception message; the connectivity checks above sit outside this try.
                return RegisterResult.CreateOnError(ex.Message);
            }
        }

        public async Task<bool> CheckAccess(Uri serverUri, string token)
        {
            try
            {
                using (var httpClient = _httpClientFactory.Create(serverUri))
                {
                    httpClient.Timeout = Configuration.RequestTimeout;
                    httpClient.AddAccept("application/json");
                    httpClient.SetAuthorization("Bearer", token);

                    using (var response = await httpClient.GetAsync("query/api/v6/mobile/user/access").ConfigureAwait(false))
                    {
                        if (response.IsSuccessStatusCode)
                        {
                            var result = await response.Content.ReadAs<HttpResult<object>>().ConfigureAwait(false);
                            // Data is read as a plain object, turned back into a string and
                            // deserialised again as UserAuthorizationJson; access is granted only
                            // when the body reports success and Authorized is true.
                            return result.IsSuccess && JsonConvert.DeserializeObject<UserAuthorizationJson>(result.Data.ToString()).Authorized;
                        }

                        return false;
                    }
                }
            }
            catch
            {
                // Any exception, including a parse failure or null Data on a successful body,
                // yields false, so a refusal and an outage look the same to the caller.
                return false;
            }
        }

        /// <summary>
        /// Runs the callback and converts any thrown exception into an error result; when
        /// checkConnectivity is true it first requires Internet or ConstrainedInternet access and a
        /// reachable host, and returns a localized error otherwise.
        /// </summary>
        private async Task<IRequestResult> TryExecuteRequest(Uri serverUri, bool checkConnectivity, Func<Task<IRequestResult>> asyncCallback)
        {
            if (checkConnectivity)
            {
                if (!Connectivity.NetworkAccess.IsIn(NetworkAccess.Internet, NetworkAccess.ConstrainedInternet))
                    return RequestResult.CreateOnError(AppResources.NetworkUnavailable);

                if (!await _connectivity.IsRemoteReachable(serverUri))
                    return RequestResult.CreateOnError(AppResources.HostnameUnreachable);
            }

            try
            {
                return await asyncCallback.Invoke();
            }
            catch (Exception e)
            {
                return RequestResult.CreateOnError(e.Message);
            }
        }

        static bool IsAuthenticated(HttpResult<AuthenticationJson> authenticationJson) =>
            authenticationJson.IsSuccess && !authenticationJson.Data.Token.IsNullOrEmpty();
    }
}
