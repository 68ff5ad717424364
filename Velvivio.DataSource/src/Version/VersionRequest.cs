/*
 * Asks the server for the latest mobile version record through an unauthenticated GET, returning
 * it or an empty Left. It first checks that the device is online and that the server answers.
 * Unlike the other requests, it sends no token and has no refresh policy. It also uses the v1 path
 * rather than v6.
 */
using System;
using System.Net.Http;
using System.Threading.Tasks;
using Velvivio.DataSource.Authentication;
using Velvivio.DataSource.Cache;
using Velvivio.DataSource.Cache.Network;
using Velvivio.Model;
using Velvivio.Model.Version;
using Velvivio.Resource;
using Velvivio.Toolkit;
using Velvivio.Toolkit.Http;
using Velvivio.Toolkit.Http.Factory;
using Velvivio.Toolkit.Messaging.Application;
using Velvivio.Toolkit.Network;
using Velvivio.Toolkit.UserMessage;

namespace Velvivio.DataSource.Version
{
    public class VersionRequest : RequestBase, IVersionRequest
    {
        public VersionRequest(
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

        public async Task<IRight<MobileVersionJson>> GetLatest(Uri serverUri)
        {
            // The || short-circuits, so the reachability probe runs only when the device is
            // online. Either check failing gives a Left without sending the GET.
            if (!IsConnected || !await Connectivity.IsRemoteReachable(serverUri))
            {
                return Either.Left<MobileVersionJson>(); 
            }

            try
            {
                // No Authorization header is set, so this call does not depend on a valid login.
                using (var httpClient = HttpClientFactory.Create(serverUri))
                {
                    httpClient.Timeout = Configuration.RequestTimeout;
                    httpClient.AddAccept("application/json");
                    using (var response = await httpClient.GetAsync("query/api/v1/mobile/version/latest").ConfigureAwait(false))
                        return (await ParseResponse<MobileVersionJson>(response).ConfigureAwait(false)).ToR();
                }
            } catch (Exception){
                // A timeout or any other exception during the GET or the parsing gives an empty
                // Left.
                return Either.Left<MobileVersionJson>();
            }
        }
    }
}
