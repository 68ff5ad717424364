/*
 * Talks to the mobile query API for user data. One method gets the signed-in user's id, and the
 * other gets the user list, optionally limited to changes since a date. Both follow the same path:
 * a connectivity check, then a token lookup, then a GET inside a RequestPolicy refresh-token
 * policy whose context carries the token. Failures come back as an empty Left. Unlike the paged
 * requests, the user list takes no page parameter.
 */
using System;
using System.Globalization;
using System.Net;
using System.Threading.Tasks;
using Velvivio.DataSource.Authentication;
using Velvivio.DataSource.Cache;
using Velvivio.DataSource.Cache.Network;
using Velvivio.Model;
using Velvivio.Model.User.Json;
using Velvivio.Resource;
using Velvivio.Toolkit;
using Velvivio.Toolkit.Http;
using Velvivio.Toolkit.Http.Factory;
using Velvivio.Toolkit.Messaging.Application;
using Velvivio.Toolkit.Network;
using Velvivio.Toolkit.UserMessage;
using Polly;

namespace Velvivio.DataSource.User
{
    public class UserRequest : RequestBase, IUserRequest
    {
        public UserRequest(
            IHttpClientFactory httpClientFactory,
            IAuthenticationRequest authenticationRequest,
            IConnectivity connectivity,
            INetworkRequestCache networkRequestCache,
            IAkavacheCache akavacheCache,
            IExceptionChecker exceptionChecker,
            IUserMessageManager userMessageManager,
            IApplicationMessagingService applicationMessagingService)
            : base(httpClientFactory, authenticationRequest, connectivity, networkRequestCache, akavacheCache, exceptionChecker, userMessageManager, applicationMessagingService)
        {
        }

        /// <summary>
        /// Only the id of the UserJson body is kept; it is parsed into a Guid by the converter
        /// passed to ParseResponse.
        /// </summary>
        public async Task<IRight<Guid>> GetConnectedUserId(Uri serverUri)
        {
            // While offline, no token is requested and a Left comes back at once.
            if (!IsConnected)
            {
                return Either.Left<Guid>(); 
            }

            try
            {
                var token = await GetToken(serverUri);
                // The policy treats a Left whose integer is 401, the HTTP Unauthorized status, as
                // the trigger for RefreshToken. ToR converts the outcome into an IRight<Guid>.
                return (
                    await RequestPolicy.RefreshTokenPolicy<IEither<int,Guid>> (r => r.IsLeft && r.L == 401, () => RefreshToken(serverUri))
                        .ExecuteAsync(async (context) =>
                        {
                            using (var httpClient = HttpClientFactory.Create(serverUri))
                            {
                                httpClient.Timeout = Configuration.RequestTimeout;
                                httpClient.AddAccept("application/json");
                                // The token is read from the policy context each time the lambda
                                // runs, not from the captured variable.
                                if (context.TryGetValue("token", out var tokenFromPolicy))
                                {
                                    httpClient.SetAuthorization("Bearer", tokenFromPolicy.ToString());
                                }
                                // Guid.Parse throws on a null or malformed id. If that exception
                                // leaves ParseResponse and the policy, the outer catch turns it
                                // into an empty Left.
                                using (var response = await httpClient.GetAsync("query/api/v6/mobile/user").ConfigureAwait(false))
                                    return await ParseResponse<UserJson, Guid>(response,
                                        data => Guid.Parse(data.Id)
                                    ).ConfigureAwait(false);
                            }
                        }, BuildPolicyContext(token))
                    ).ToR();
            } catch (Exception)
            {
                // Any exception, including a timeout or a bad id, ends as an empty Left.
                return Either.Left<Guid>();
            }
        }

        /// <summary>
        /// The user list has no paging: the whole set, or the set filtered from fromDate, comes
        /// back in one response.
        /// </summary>
        public async Task<IRight<UsersJson>> Get(Uri serverUri, DateTime fromDate)
        {
            if (!IsConnected)
            {
                return Either.Left<UsersJson>(); 
            }

            try
            {
                var token = await GetToken(serverUri);
                return (
                    await RequestPolicy.RefreshTokenPolicy<IEither<int,UsersJson>> (r => r.IsLeft && r.L == 401, () => RefreshToken(serverUri))
                        .ExecuteAsync(async (context) =>
                        {
                            using (var httpClient = HttpClientFactory.Create(serverUri))
                            {
                                httpClient.Timeout = Configuration.RequestTimeout;
                                httpClient.AddAccept("application/json");
                                if (context.TryGetValue("token", out var tokenFromPolicy))
                                {
                                    httpClient.SetAuthorization("Bearer", tokenFromPolicy.ToString());
                                }
                                // With no date the query string stays empty, so the request path
                                // is exactly query/api/v6/mobile/users.
                                var queryString = string.Empty;
                                // DateTime.MinValue marks "no filter"; any other value adds the
                                // fromDate parameter.
                                if (fromDate != DateTime.MinValue)
                                {
                                    // This starts with '?' because fromDate is the only parameter.
                                    // The value uses the invariant yyyy-MM-dd HH:mm:ss pattern, so
                                    // its space is encoded as '+' and each colon as %3A.
                                    queryString = "?fromDate=" +
                                                  WebUtility.UrlEncode(fromDate.ToString("yyyy-MM-dd HH:mm:ss", CultureInfo.InvariantCulture));
                                }
                                using (var response = await httpClient.GetAsync($"query/api/v6/mobile/users{queryString}").ConfigureAwait(false))
                                    return await ParseResponse<UsersJson>(response).ConfigureAwait(false);
                            }
                        }, BuildPolicyContext(token))
                    ).ToR();
                
            } catch (Exception)
            {
                // Timeouts and other exceptions are all reported as an empty Left.
                return Either.Left<UsersJson>();
            }
        }
    }
}
