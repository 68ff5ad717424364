/*
 * Loads one page of service deliveries from the mobile query API and returns the paged raw
 * records, or an empty Left when the call cannot be made or fails. The connectivity check comes
 * first, then the token lookup. The GET itself runs inside a RequestPolicy refresh-token policy,
 * and the token reaches the request through that policy's context. Any exception along the way is
 * caught and reported as a Left.
 */
using System;
using System.Threading.Tasks;
using Velvivio.DataSource.Authentication;
using Velvivio.DataSource.Cache;
using Velvivio.DataSource.Cache.Network;
using Velvivio.Model;
using Velvivio.Model.ServiceDelivery.Raw;
using Velvivio.Resource;
using Velvivio.Toolkit;
using Velvivio.Toolkit.Http;
using Velvivio.Toolkit.Http.Factory;
using Velvivio.Toolkit.AppSettings;
using Velvivio.Toolkit.Messaging.Application;
using Velvivio.Toolkit.Network;
using Velvivio.Toolkit.UserMessage;
using Polly;

namespace Velvivio.DataSource.ServiceDelivery
{
    public class ServiceDeliveryRequest : RequestBase, IServiceDeliveryRequest 
    {
        public ServiceDeliveryRequest(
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

        public async Task<IRight<PaginateData<ServiceDeliveryRaw>>> Get(Uri serverUri, int page, DateTime fromDate)
        {
            // This is checked before GetToken, so no token work happens while offline.
            if (!IsConnected)
            {
                return Either.Left<PaginateData<ServiceDeliveryRaw>>(); 
            }

            try
            {
                var token = await GetToken(serverUri);
                // Results that are a Left with the integer 401 (HTTP Unauthorized) make the policy
                // call RefreshToken for this server. ToR maps the final IEither<int,...> to an
                // IRight.
                return (
                    await RequestPolicy.RefreshTokenPolicy<IEither<int,PaginateData<ServiceDeliveryRaw>>> (r => r.IsLeft && r.L == 401, () => RefreshToken(serverUri))
                        .ExecuteAsync(async (context) =>
                        {
                            // A fresh client is created and disposed on each run of the lambda, so
                            // its headers never carry over between runs.
                            using (var httpClient = HttpClientFactory.Create(serverUri))
                            {
                                httpClient.Timeout = Configuration.RequestTimeout;
                                httpClient.AddAccept("application/json");
                                // If the context has no "token" entry, the request goes out with
                                // no Authorization header at all.
                                if (context.TryGetValue("token", out var tokenFromPolicy))
                                {
                                    httpClient.SetAuthorization("Bearer", tokenFromPolicy.ToString());
                                }
                                // The page number is always sent. For example, page 1 with no date
                                // gives ?page=1.
                                var queryString = $"?page={page}";
                                // MinValue is the "no filter" value: only records are limited by
                                // date when a real date is passed.
                                if (fromDate != DateTime.MinValue)
                                {
                                    // The date is formatted with the invariant culture in the
                                    // fixed pattern yyyy-MM-dd HH:mm:ss and then URL-encoded. This
                                    // means the space becomes '+' and the colons become %3A.
                                    queryString = queryString + "&fromDate=" +
                                                  System.Net.WebUtility.UrlEncode(
                                                      fromDate.ToString("yyyy-MM-dd HH:mm:ss", System.Globalization.CultureInfo.InvariantCulture));
                                }
                                using (var response = await httpClient.GetAsync($"query/api/v6/mobile/service-deliveries{queryString}").ConfigureAwait(false))
                                    return await ParseResponse<PaginateData<ServiceDeliveryRaw>>(response).ConfigureAwait(false);
                            }
                        }, BuildPolicyContext(token))
                    ).ToR();
                
            } catch (Exception)
            {
                // A request timeout surfaces as an exception and lands here too, indistinguishable
                // from other failures.
                return Either.Left<PaginateData<ServiceDeliveryRaw>>();
            }
        }
    }
}
