/*
 * Retrieves the account's general settings from the mobile query API as a single JSON object, or
 * an empty Left on failure. Get refuses to run offline. Otherwise it gets a token and sends the
 * GET inside a refresh-token policy, which holds the token in its execution context. No paging or
 * date filter is involved, so the request path is fixed.
 */
using System;
using Velvivio.DataSource.Authentication;
using Velvivio.DataSource.Cache;
using Velvivio.DataSource.Cache.Network;
using Velvivio.Model.Settings.Json;
using Velvivio.Resource;
using Velvivio.Toolkit;
using Velvivio.Toolkit.Http;
using Velvivio.Toolkit.Http.Factory;
using System.Net.Http;
using System.Threading.Tasks;
using Velvivio.Model;
using Polly;
using Velvivio.Toolkit.AppSettings;
using Velvivio.Toolkit.Messaging.Application;
using Velvivio.Toolkit.Network;
using Velvivio.Toolkit.UserMessage;

namespace Velvivio.DataSource.Settings
{
    public class GeneralSettingsRequest : RequestBase, IGeneralSettingsRequest
    {
        public GeneralSettingsRequest(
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

        public async Task<IRight<GeneralSettingsJson>> Get(Uri serverUri)
        {
            // Offline, the method returns at once without asking for a token.
            if (!IsConnected)
            {
                return Either.Left<GeneralSettingsJson>();
            }

            try
            {
                // GetToken runs inside the try, so a failure here also ends in the catch below.
                var token = await GetToken(serverUri);
                // The policy predicate matches a Left whose integer is 401, the HTTP Unauthorized
                // status, and its second argument refreshes the token for this server. ToR turns
                // the outcome into the IRight type.
                return (
                    await RequestPolicy.RefreshTokenPolicy<IEither<int,GeneralSettingsJson>> (r => r.IsLeft && r.L == 401, () => RefreshToken(serverUri))
                        .ExecuteAsync(async (context) =>
                        {
                            using (var httpClient = HttpClientFactory.Create(serverUri))
                            {
                                httpClient.Timeout = Configuration.RequestTimeout;
                                httpClient.AddAccept("application/json");
                                // The bearer token is looked up in the policy context on every run
                                // of the lambda rather than taken from the outer token variable.
                                if (context.TryGetValue("token", out var tokenFromPolicy))
                                {
                                    httpClient.SetAuthorization("Bearer", tokenFromPolicy.ToString());
                                }
                                // The path has no query string; the settings come back as one
                                // object.
                                using (var response = await httpClient.GetAsync($"query/api/v6/mobile/account/settings/general").ConfigureAwait(false))
                                    return await ParseResponse<GeneralSettingsJson>(response).ConfigureAwait(false);
                            }
                        }, BuildPolicyContext(token))
                ).ToR();
            }
            catch (Exception) {
                // Any exception, a timeout included, yields an empty Left.
                return Either.Left<GeneralSettingsJson>();
            }
        }
    }
}
