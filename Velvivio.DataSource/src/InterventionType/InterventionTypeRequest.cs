/*
 * Fetches pages of intervention types from the query API, using the same sequence as the other
 * paginated reads. It checks connectivity, fetches a token, and runs the GET under a refresh-token
 * policy triggered by a 401 Left. The int-or-data result is then converted with ToR. Any
 * exception, including one from token retrieval, collapses into an empty Left.
 */
using Velvivio.DataSource.Authentication;
using Velvivio.DataSource.Cache;
using Velvivio.DataSource.Cache.Network;
using Velvivio.Model.Intervention.Type.Json;
using Velvivio.Model;
using Velvivio.Resource;
using Velvivio.Toolkit;
using Velvivio.Toolkit.Http;
using Velvivio.Toolkit.Http.Factory;
using Velvivio.Toolkit.Messaging.Application;
using Velvivio.Toolkit.Network;
using Velvivio.Toolkit.UserMessage;
using Polly;
using System;
using System.Globalization;
using System.Net;
using System.Threading.Tasks;

namespace Velvivio.DataSource.InterventionType
{
    public class InterventionTypeRequest : RequestBase, IInterventionTypeRequest
    {
        public InterventionTypeRequest(IHttpClientFactory httpClientFactory, IAuthenticationRequest authenticationRequest, IConnectivity connectivity, INetworkRequestCache networkRequestCache, IAkavacheCache akavacheCache, IExceptionChecker exceptionChecker, IUserMessageManager userMessageManager, IApplicationMessagingService applicationMessagingService)
            : base(httpClientFactory, authenticationRequest, connectivity, networkRequestCache, akavacheCache, exceptionChecker, userMessageManager, applicationMessagingService) { }

        /// <summary>
        /// Returns paginated list of <see cref="InterventionTypeJson"/>
        /// </summary>
        public async Task<IRight<PaginateData<InterventionTypeJson>>> Get(Uri serverUri, int page, DateTime fromDate)
        {
            // When offline, return an empty Left without fetching a token or calling the server.
            if (!IsConnected)
            {
                return Either.Left<PaginateData<InterventionTypeJson>>();
            }

            try
            {
                string token = await GetToken(serverUri);

                // The predicate matches only a Left holding 401; RefreshToken is the delegate the
                // policy is given for that case.
                return (await RequestPolicy.RefreshTokenPolicy<IEither<int, PaginateData<InterventionTypeJson>>>(
                                      r => r.IsLeft && r.L == 401,
                                      () => RefreshToken(serverUri))
                                  .ExecuteAsync(
                                      async (context) =>
                                      {
                                          using IHttpClient httpClient = HttpClientFactory.Create(serverUri);
                                          httpClient.Timeout = Configuration.RequestTimeout;
                                          httpClient.AddAccept("application/json");

                                          // The bearer header is read from the policy context
                                          // built from the token. Without a "token" entry, the
                                          // request carries no authorization.
                                          if (context.TryGetValue("token", out object tokenObject))
                                          {
                                              httpClient.SetAuthorization("Bearer", tokenObject.ToString());
                                          }

                                          string query = $"?page={page}";
                                          // DateTime.MinValue means no date filter, so page 1 with
                                          // MinValue sends just "?page=1".
                                          if (fromDate != DateTime.MinValue)
                                          {
                                              // The invariant culture and fixed 24-hour pattern
                                              // make the query independent of the device locale.
                                              // UrlEncode turns the space into '+' and each colon
                                              // into %3A.
                                              query += $"&fromDate={WebUtility.UrlEncode(fromDate.ToString("yyyy-MM-dd HH:mm:ss", CultureInfo.InvariantCulture))}";
                                          }

                                          using IHttpResponseMessage response = await httpClient.GetAsync($"query/api/v6/mobile/intervention-types{query}")
                                                                                                .ConfigureAwait(false);
                                          // The int Left produced here is what the 401 predicate
                                          // above inspects.
                                          return await ParseResponse<PaginateData<InterventionTypeJson>>(response)
                                                      .ConfigureAwait(false);
                                      },
                                      BuildPolicyContext(token))).ToR();
            }
            catch (Exception) { return Either.Left<PaginateData<InterventionTypeJson>>(); }
        }
    }
}
