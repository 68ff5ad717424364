/*
 * Fetches one page of labor prices from the server, optionally filtered by a fromDate query
 * parameter. Get checks IsConnected, gets a token with GetToken, and runs the HTTP call inside a
 * RequestPolicy that is given RefreshToken for parsed results that are a Left carrying 401. The
 * bearer value comes from the context built by BuildPolicyContext, and any exception becomes an
 * empty Left.
 */
using System;
using System.Net;
using System.Threading.Tasks;
using Velvivio.DataSource.Authentication;
using Velvivio.DataSource.Cache;
using Velvivio.DataSource.Cache.Network;
using Velvivio.Model;
using Velvivio.Model.LaborPrice.Raw;
using Velvivio.Resource;
using Velvivio.Toolkit;
using Velvivio.Toolkit.Http;
using Velvivio.Toolkit.Http.Factory;
using Velvivio.Toolkit.Messaging.Application;
using Velvivio.Toolkit.Network;
using Velvivio.Toolkit.UserMessage;

namespace Velvivio.DataSource.LaborPrice
{
    public class LaborPriceRequest : RequestBase, ILaborPriceRequest
    {
        public LaborPriceRequest(
            IHttpClientFactory httpClientFactory,
            IAuthenticationRequest authenticationRequest,
            IConnectivity connectivity,
            INetworkRequestCache networkRequestCache,
            IAkavacheCache akavacheCache,
            IExceptionChecker exceptionChecker,
            IUserMessageManager userMessageManager,
            IApplicationMessagingService applicationMessagingService) : base(httpClientFactory,
                                                                             authenticationRequest,
                                                                             connectivity,
                                                                             networkRequestCache,
                                                                             akavacheCache,
                                                                             exceptionChecker,
                                                                             userMessageManager,
                                                                             applicationMessagingService)
        {
        }

        /// <summary>
        /// The offline path and the exception path both return a Left with no value, so a caller
        /// sees the same result for either.
        /// </summary>
        public async Task<IRight<PaginateData<LaborPriceRaw>>> Get(Uri serverUri,
                                                                   int page,
                                                                   DateTime fromDate)
        {
            // When there is no connection, no token is requested and no client is created.
            if (!IsConnected)
                return Either.Left<PaginateData<LaborPriceRaw>>();
            try
            {
                // Inside the try, so a token failure is caught below and returned as the empty
                // Left.
                var token =
                    await GetToken(serverUri);

                // Only a Left whose int equals 401 matches the refresh predicate. ToR turns the
                // IEither<int, ...> into the IRight the method returns.
                return await RequestPolicy
                             .RefreshTokenPolicy<IEither<int, PaginateData<LaborPriceRaw>>>(r => r.IsLeft && r.L == 401,
                                                 () => RefreshToken(serverUri))
                             .ExecuteAsync(async context =>
                              {
                                  using (var httpClient = HttpClientFactory.Create(serverUri))
                                  {
                                      // Timeout comes from the shared Configuration, so this call
                                      // waits as long as the other requests that use it.
                                      httpClient.Timeout = Configuration.RequestTimeout;
                                      httpClient.AddAccept("application/json");
                                      // If the policy context has no token entry, the request is
                                      // sent without an Authorization header.
                                      if (context.TryGetValue("token", out var tok))
                                          httpClient.SetAuthorization("Bearer",
                                                                      tok.ToString());

                                      var query = $"?page={page}";
                                      // DateTime.MinValue leaves out the filter. Otherwise the
                                      // date uses a fixed pattern in the invariant culture and is
                                      // URL-encoded, so the space becomes + and the colons become
                                      // %3A.
                                      if (fromDate != DateTime.MinValue)
                                          query +=
                                              "&fromDate=" +
                                              WebUtility.UrlEncode(
                                                  fromDate.ToString("yyyy-MM-dd HH:mm:ss", System.Globalization.CultureInfo.InvariantCulture));

                                      // Page 1 with no date requests
                                      // query/api/v6/mobile/labor-prices?page=1, relative to
                                      // serverUri.
                                      using (var response =
                                          await httpClient.GetAsync($"query/api/v6/mobile/labor-prices{query}")
                                                          .ConfigureAwait(false))
                                      {
                                          // The int on the Left side of the parsed result is what
                                          // the 401 predicate above inspects.
                                          return await ParseResponse<PaginateData<LaborPriceRaw>>(response)
                                                     .ConfigureAwait(false);
                                      }
                                  }
                              },
                                         BuildPolicyContext(token))
                             .ToR();
            }
            catch (Exception)
            {
                // Any exception ends here as an empty Left with no reason.
                return Either.Left<PaginateData<LaborPriceRaw>>();
            }
        }
    }
}
