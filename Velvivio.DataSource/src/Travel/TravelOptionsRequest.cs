/*
 * Downloads the travel options object from the mobile query API through an authenticated GET, or
 * yields an empty Left. The method checks connectivity and obtains a token. It then executes the
 * request inside a refresh-token policy, and the lambda reads the token back from the policy's
 * context. The call uses a fixed path with no query string.
 */
using System;
using System.Threading.Tasks;
using Velvivio.DataSource.Authentication;
using Velvivio.DataSource.Cache;
using Velvivio.DataSource.Cache.Network;
using Velvivio.Model.Travel.Json;
using Velvivio.Resource;
using Velvivio.Toolkit;
using Velvivio.Toolkit.Http;
using Velvivio.Toolkit.Http.Factory;
using Velvivio.Toolkit.AppSettings;
using Velvivio.Toolkit.Messaging.Application;
using Velvivio.Toolkit.Network;
using Velvivio.Toolkit.UserMessage;
using Polly;

namespace Velvivio.DataSource.Travel
{
    public class TravelOptionsRequest : RequestBase, ITravelOptionsRequest
    {
        public TravelOptionsRequest(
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

        public async Task<IRight<TravelOptionsJson>> Get(Uri serverUri)
        {
            // This is checked first, so an offline device never reaches GetToken.
            if (!IsConnected)
            {
                return Either.Left<TravelOptionsJson>(); 
            }

            try
            {
                var token = await GetToken(serverUri);
                // RefreshToken is invoked by the policy for a result that is a Left with 401, the
                // HTTP Unauthorized status. ToR converts the resulting IEither<int,...> into the
                // IRight returned here.
                return (
                    await RequestPolicy.RefreshTokenPolicy<IEither<int,TravelOptionsJson>> (r => r.IsLeft && r.L == 401, () => RefreshToken(serverUri))
                        .ExecuteAsync(async (context) =>
                        {
                            // The client is created per run of the lambda and disposed when it
                            // ends.
                            using (var httpClient = HttpClientFactory.Create(serverUri))
                            {
                                httpClient.Timeout = Configuration.RequestTimeout;
                                httpClient.AddAccept("application/json");
                                // The header is set from the context value, not from the token
                                // variable above, so each run uses the context's current entry.
                                if (context.TryGetValue("token", out var tokenFromPolicy))
                                {
                                    httpClient.SetAuthorization("Bearer", tokenFromPolicy.ToString());
                                }
                                // The options come back as a single object with no paging.
                                using (var response = await httpClient.GetAsync($"query/api/v6/mobile/travel-options").ConfigureAwait(false))
                                    return await ParseResponse<TravelOptionsJson>(response).ConfigureAwait(false);
                            }
                        }, BuildPolicyContext(token))
                    ).ToR();
                
            } catch (Exception)
            {
                // Timeouts and all other exceptions end here as an empty Left.
                return Either.Left<TravelOptionsJson>();
            }
        }
    }
}
