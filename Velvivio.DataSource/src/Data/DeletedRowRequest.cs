/*
 * Fetches the rows deleted on the server in a single unpaged call to the mobile query API,
 * optionally only those since a given time. It follows the shared flow: an empty Left when
 * offline, then a token from GetToken. The GET runs inside RequestPolicy.RefreshTokenPolicy with
 * the token held in the policy context, and ToR turns the int-or-data result into IRight.
 */
using Velvivio.DataSource.Authentication;
using Velvivio.DataSource.Cache;
using Velvivio.DataSource.Cache.Network;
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
using System.Net;
using System.Threading.Tasks;

namespace Velvivio.DataSource.Data
{
    public class DeletedRowRequest : RequestBase, IDeletedRowRequest
    {
        public DeletedRowRequest(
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

        public async Task<IRight<DeletedRowsJson>> Get(Uri serverUri, DateTime fromDate)
        {
            if (!IsConnected)
            {
                return Either.Left<DeletedRowsJson>();
            }

            try
            {
                var token = await GetToken(serverUri);

                // A Left holding 401 is the only result the predicate matches; the delegate given
                // alongside it calls RefreshToken for the same server.
                return await RequestPolicy.RefreshTokenPolicy<IEither<int, DeletedRowsJson>>(
                    r => r.IsLeft && r.L == 401,
                    () => RefreshToken(serverUri))
                    .ExecuteAsync(async context =>
                    {
                        using (var httpClient = HttpClientFactory.Create(serverUri))
                        {
                            httpClient.Timeout = Configuration.RequestTimeout;
                            httpClient.AddAccept("application/json");

                            // The token is taken from the policy context key "token". If the key
                            // is missing, the GET goes out with no Authorization header.
                            if (context.TryGetValue("token", out var t))
                            {
                                httpClient.SetAuthorization("Bearer", t.ToString());
                            }

                            // With no page parameter, the query starts empty, and when a date is
                            // given it opens with "?" itself. DateTime.MinValue leaves the bare
                            // path "query/api/v6/mobile/deleted/rows".
                            var query = string.Empty;
                            if (fromDate != DateTime.MinValue)
                            {
                                // The date is formatted with the invariant culture so the text
                                // does not depend on device settings. URL encoding then turns the
                                // colons into %3A.
                                query = $"?fromDate={WebUtility.UrlEncode(fromDate.ToString("yyyy-MM-dd HH:mm:ss", System.Globalization.CultureInfo.InvariantCulture))}";
                            }

                            using (var response = await httpClient.GetAsync($"query/api/v6/mobile/deleted/rows{query}").ConfigureAwait(false))
                            {
                                return await ParseResponse<DeletedRowsJson>(response).ConfigureAwait(false);
                            }
                        }
                    },
                    BuildPolicyContext(token)).ToR();
            }
            catch (Exception e)
            {
                // Any exception, one from GetToken included, produces the same empty Left as the
                // offline case.
                return Either.Left<DeletedRowsJson>();
            }
        }
    }
}
