/*
 * Fetches one page of part categories from the server, optionally filtered by a fromDate query
 * parameter. Get first checks IsConnected and gets a token with GetToken. It then runs the HTTP
 * call inside a RequestPolicy that is given RefreshToken for parsed results that are a Left
 * carrying 401. The bearer value is read from the context built by BuildPolicyContext, and any
 * exception becomes an empty Left.
 */
using System;
using System.Net;
using System.Threading.Tasks;
using Velvivio.DataSource.Authentication;
using Velvivio.DataSource.Cache;
using Velvivio.DataSource.Cache.Network;
using Velvivio.Model;
using Velvivio.Model.PartCategory.Raw;
using Velvivio.Resource;
using Velvivio.Toolkit;
using Velvivio.Toolkit.Http;
using Velvivio.Toolkit.Http.Factory;
using Velvivio.Toolkit.Messaging.Application;
using Velvivio.Toolkit.Network;
using Velvivio.Toolkit.UserMessage;

namespace Velvivio.DataSource.PartCategory
{
    public class PartCategoryRequest : RequestBase, IPartCategoryRequest
    {
        public PartCategoryRequest(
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
        ///     Get part category
        /// </summary>
        /// <param name="serverUri"></param>
        /// <param name="page"></param>
        /// <param name="fromDate"></param>
        /// <returns></returns>
        public async Task<IRight<PaginateData<PartCategoryRaw>>> Get(Uri serverUri,
                                                                     int page,
                                                                     DateTime fromDate)
        {
            // When offline, the method returns an empty Left before any token or HTTP work.
            if (!IsConnected)
                return Either.Left<PaginateData<PartCategoryRaw>>();
            try
            {
                // GetToken is inside the try, so a failure here is caught below and returned as an
                // empty Left.
                var token =
                    await GetToken(serverUri);

                // The refresh action applies only when the result is a Left whose int is 401. Any
                // other Left code does not match. ToR turns the IEither<int, ...> into the IRight
                // the method returns.
                return await RequestPolicy
                             .RefreshTokenPolicy<IEither<int, PaginateData<PartCategoryRaw>>>(r => r.IsLeft && r.L == 401,
                                                 () => RefreshToken(serverUri))
                             .ExecuteAsync(async context =>
                              {
                                  // A fresh client is created from serverUri on each run of the
                                  // lambda and disposed at its end.
                                  using (var httpClient = HttpClientFactory.Create(serverUri))
                                  {
                                      httpClient.Timeout = Configuration.RequestTimeout;
                                      httpClient.AddAccept("application/json");
                                      // The bearer value comes from the policy context. If the
                                      // entry is absent, the request carries no Authorization
                                      // header.
                                      if (context.TryGetValue("token", out var tok))
                                          httpClient.SetAuthorization("Bearer",
                                                                      tok.ToString());

                                      // With page 4 and fromDate equal to DateTime.MinValue, the
                                      // query is just ?page=4.
                                      var query = $"?page={page}";
                                      // A real date is formatted with a fixed pattern in the
                                      // invariant culture, so device settings cannot change it,
                                      // and URL-encoding turns the space into + and the colons
                                      // into %3A.
                                      if (fromDate != DateTime.MinValue)
                                          query +=
                                              "&fromDate=" +
                                              WebUtility.UrlEncode(
                                                  fromDate.ToString("yyyy-MM-dd HH:mm:ss", System.Globalization.CultureInfo.InvariantCulture));

                                      // The path is relative to serverUri, so the server address
                                      // comes only from the caller.
                                      using (var response =
                                          await httpClient.GetAsync($"query/api/v6/mobile/categories{query}")
                                                          .ConfigureAwait(false))
                                      {
                                          // The int on the Left side of the parsed result is what
                                          // the 401 predicate compares.
                                          return await ParseResponse<PaginateData<PartCategoryRaw>>(response)
                                                     .ConfigureAwait(false);
                                      }
                                  }
                              },
                                         BuildPolicyContext(token))
                             .ToR();
            }
            catch (Exception)
            {
                // Any exception is swallowed here and returned as an empty Left with no reason.
                return Either.Left<PaginateData<PartCategoryRaw>>();
            }
        }
    }
}
