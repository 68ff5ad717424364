/*
 * Sends a metadata summary, rendered as a query string, to the mobile outdated-data endpoint and
 * returns the parsed OutdatedDataJson. The flow matches the other query requests. It returns an
 * empty Left when offline. Otherwise it gets a token, runs the GET inside
 * RequestPolicy.RefreshTokenPolicy with that token in the policy context, and ToR turns the
 * int-or-data result into IRight.
 */
using Velvivio.DataSource.Authentication;
using Velvivio.DataSource.Cache;
using Velvivio.DataSource.Cache.Network;
using Velvivio.Model.Cache;
using Velvivio.Model.Data;
using Velvivio.Model.Data.Json;
using Velvivio.Resource;
using Velvivio.Toolkit;
using Velvivio.Toolkit.Http;
using Velvivio.Toolkit.Http.Factory;
using Velvivio.Toolkit.Messaging.Application;
using Velvivio.Toolkit.Network;
using Velvivio.Toolkit.UserMessage;
using Polly;
using System;
using System.Threading.Tasks;

namespace Velvivio.DataSource.Data
{
    public class OutdatedDataRequest : RequestBase, IOutdatedDataRequest
    {
        public OutdatedDataRequest(
            IHttpClientFactory httpClientFactory,
            Authentication.IAuthenticationRequest authenticationRequest,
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

        public async Task<IRight<OutdatedDataJson>> Get(Uri serverUri, IMetadataSummary metadataSummary)
        {
            if (!IsConnected)
            {
                return Either.Left<OutdatedDataJson>();
            }

            try
            {
                var token = await GetToken(serverUri);

                // The predicate picks out a Left with 401, and the delegate passed beside it calls
                // RefreshToken for this server.
                return await RequestPolicy.RefreshTokenPolicy<IEither<int, OutdatedDataJson>>(
                    r => r.IsLeft && r.L == 401,
                    () => RefreshToken(serverUri))
                    .ExecuteAsync(async context =>
                    {
                        using (var httpClient = HttpClientFactory.Create(serverUri))
                        {
                            httpClient.Timeout = Configuration.RequestTimeout;
                            httpClient.AddAccept("application/json");

                            // The bearer value is read from the policy context key "token".
                            // Without that key, no Authorization header is added.
                            if (context.TryGetValue("token", out var t))
                            {
                                httpClient.SetAuthorization("Bearer", t.ToString());
                            }

                            // The text from ToQuery is appended straight after the path with no
                            // separator added here, so its own form decides the whole query
                            // string. The summary travels in the URL, not in a body.
                            using (var response = await httpClient.GetAsync($"query/api/v6/mobile/outdated-data{metadataSummary.ToQuery()}").ConfigureAwait(false))
                            {
                                return await ParseResponse<OutdatedDataJson>(response).ConfigureAwait(false);
                            }
                        }
                    },
                    BuildPolicyContext(token)).ToR();
            }
            catch (Exception e)
            {
                // Every exception, GetToken's included, becomes the same empty Left as having no
                // connection.
                return Either.Left<OutdatedDataJson>();
            }
        }
    }
}
