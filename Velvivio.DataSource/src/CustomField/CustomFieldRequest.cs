/*
 * Fetches one page of custom field definitions from the mobile query API, optionally only those
 * changed since a given time. Get returns Left at once when offline. Otherwise it gets a token and
 * runs the GET inside a policy from RequestPolicy.RefreshTokenPolicy, and ToR turns the
 * int-or-data result into IRight. The bearer token reaches the request only through the policy
 * context built by BuildPolicyContext.
 */
using Velvivio.DataSource.Authentication;
using Velvivio.DataSource.Cache;
using Velvivio.DataSource.Cache.Network;
using Velvivio.Model;
using Velvivio.Model.CustomField.Json;
using Velvivio.Resource;
using Velvivio.Toolkit;
using Velvivio.Toolkit.Http;
using Velvivio.Toolkit.Http.Factory;
using Velvivio.Toolkit.Messaging.Application;
using Velvivio.Toolkit.Network;
using Velvivio.Toolkit.UserMessage;
using Polly;
using System;
using System.Net;
using System.Threading.Tasks;

namespace Velvivio.DataSource.CustomField
{
    public class CustomFieldRequest : RequestBase, ICustomFieldRequest
    {
        public CustomFieldRequest(
            IHttpClientFactory httpClientFactory,
            IAuthenticationRequest authenticationRequest,
            IConnectivity connectivity,
            INetworkRequestCache networkRequestCache,
            IAkavacheCache akavacheCache,
            IExceptionChecker exceptionChecker,
            IUserMessageManager userMessageManager,
            IApplicationMessagingService applicationMessagingService
            )
            : base(
                httpClientFactory,
                authenticationRequest,
                connectivity,
                networkRequestCache,
                akavacheCache,
                exceptionChecker,
                userMessageManager,
                applicationMessagingService)
        {
        }

        public async Task<IRight<PaginateData<CustomFieldJson>>> Get(Uri serverUri, int page, DateTime fromDate)
        {
            if (!IsConnected)
            {
                return Either.Left<PaginateData<CustomFieldJson>>();
            }

            try
            {
                var token = await GetToken(serverUri);

                // The predicate marks a Left holding status 401 as the result the policy reacts
                // to, and the delegate it receives calls RefreshToken for the same server. Any
                // other Left code or a Right does not match.
                return await RequestPolicy.RefreshTokenPolicy<IEither<int, PaginateData<CustomFieldJson>>>(
                    r => r.IsLeft && r.L == 401,
                    () => RefreshToken(serverUri))
                    .ExecuteAsync(async context =>
                    {
                        using (var httpClient = HttpClientFactory.Create(serverUri))
                        {
                            httpClient.Timeout = Configuration.RequestTimeout;
                            httpClient.AddAccept("application/json");

                            // The token is read back from the Polly context under the key "token".
                            // If that key is absent, no Authorization header is set.
                            if (context.TryGetValue("token", out var t))
                            {
                                httpClient.SetAuthorization("Bearer", t.ToString());
                            }

                            var query = $"?page={page}";
                            // DateTime.MinValue means no lower bound, so only the page is sent,
                            // e.g. "?page=3". Any other value is formatted with the invariant
                            // culture and URL-encoded, so a time of 14:05:09 travels as
                            // 14%3A05%3A09.
                            if (fromDate != DateTime.MinValue)
                            {
                                query += $"&fromDate={WebUtility.UrlEncode(fromDate.ToString("yyyy-MM-dd HH:mm:ss", System.Globalization.CultureInfo.InvariantCulture))}";
                            }

                            // Awaiting ParseResponse inside the using keeps the response open
                            // until parsing ends.
                            using (var response = await httpClient.GetAsync($"query/api/v6/mobile/custom-fields{query}").ConfigureAwait(false))
                            {
                                return await ParseResponse<PaginateData<CustomFieldJson>>(response).ConfigureAwait(false);
                            }
                        }
                    },
                    BuildPolicyContext(token)).ToR();
            }
            catch (Exception e)
            {
                // Any exception, one from GetToken included, ends as the same empty Left as being
                // offline.
                return Either.Left<PaginateData<CustomFieldJson>>();
            }
        }
    }
}
