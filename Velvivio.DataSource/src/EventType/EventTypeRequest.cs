/*
 * Fetches one page of event types from the mobile query API, optionally only those since a given
 * time. It returns an empty Left when offline. Otherwise it gets a token and runs the GET inside
 * RequestPolicy.RefreshTokenPolicy, with the token carried in the policy context. ToR converts the
 * int-or-data result into IRight, and any exception becomes an empty Left.
 */
using Velvivio.DataSource.Authentication;
using Velvivio.DataSource.Cache;
using Velvivio.DataSource.Cache.Network;
using Velvivio.Model;
using Velvivio.Model.EventType.Json;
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

namespace Velvivio.DataSource.EventType
{
    public class EventTypeRequest : RequestBase, IEventTypeRequest
    {
        public EventTypeRequest(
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

        public async Task<IRight<PaginateData<EventTypeJson>>> Get(Uri serverUri, int page, DateTime fromDate)
        {
            if (!IsConnected)
            {
                return Either.Left<PaginateData<EventTypeJson>>();
            }

            try
            {
                var token = await GetToken(serverUri);

                // The extra parentheses make ToR apply to the awaited result rather than to the
                // task returned by ExecuteAsync. The method still returns the same IRight type.
                return (await RequestPolicy.RefreshTokenPolicy<IEither<int, PaginateData<EventTypeJson>>>(
                    r => r.IsLeft && r.L == 401,
                    () => RefreshToken(serverUri))
                    .ExecuteAsync(async context =>
                    {
                        using (var httpClient = HttpClientFactory.Create(serverUri))
                        {
                            httpClient.Timeout = Configuration.RequestTimeout;
                            httpClient.AddAccept("application/json");

                            // The bearer value comes from the context key "token". When it is
                            // absent, no Authorization header is set.
                            if (context.TryGetValue("token", out var t))
                            {
                                httpClient.SetAuthorization("Bearer", t.ToString());
                            }

                            var query = $"?page={page}";
                            // DateTime.MinValue sends only the page, e.g. "?page=4". Any other
                            // date adds "&fromDate=" with its invariant-culture, URL-encoded text.
                            if (fromDate != DateTime.MinValue)
                            {
                                query += $"&fromDate={WebUtility.UrlEncode(fromDate.ToString("yyyy-MM-dd HH:mm:ss", System.Globalization.CultureInfo.InvariantCulture))}";
                            }

                            using (var response = await httpClient.GetAsync($"query/api/v6/mobile/event-types{query}").ConfigureAwait(false))
                            {
                                // Awaiting inside the using blocks lets parsing complete before
                                // the response and client are disposed.
                                return await ParseResponse<PaginateData<EventTypeJson>>(response).ConfigureAwait(false);
                            }
                        }
                    },
                    BuildPolicyContext(token))).ToR();
            }
            catch (Exception e)
            {
                // Every exception, including one from GetToken, yields the same empty Left as
                // being offline.
                return Either.Left<PaginateData<EventTypeJson>>();
            }
        }
    }
}
