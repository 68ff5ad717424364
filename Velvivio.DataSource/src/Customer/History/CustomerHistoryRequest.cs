/*
 * Reads pages of customer history from the server. Get returns an empty Left when offline, and
 * otherwise gets a token and sends a JSON GET inside a refresh-token policy that reacts to a Left
 * with status 401 by calling RefreshToken. The bearer token is carried in the policy context, and
 * every caught exception becomes an empty Left.
 */
using Velvivio.DataSource.Cache;
using Velvivio.DataSource.Cache.Network;
using Velvivio.DataSource.Customer.History;
using Velvivio.Model;
using Velvivio.Model.Customer.Raw;
using Velvivio.Resource;
using Velvivio.Toolkit;
using Velvivio.Toolkit.Http;
using Velvivio.Toolkit.Http.Factory;
using Velvivio.Toolkit.Messaging.Application;
using Velvivio.Toolkit.Network;
using Velvivio.Toolkit.UserMessage;
using Polly;
using System;
using Velvivio.Resource;
using System.Net;
using System.Threading.Tasks;
using Velvivio.DataSource.Authentication;
using Velvivio.Model.HttpRequest.Extensions;

namespace Velvivio.DataSource.Customer.History
{
    public class CustomerHistoryRequest : RequestBase, ICustomerHistoryRequest
    {
        public CustomerHistoryRequest(IHttpClientFactory httpClientFactory, IAuthenticationRequest authenticationRequest, IConnectivity connectivity, INetworkRequestCache networkRequestCache, IAkavacheCache akavacheCache, IExceptionChecker exceptionChecker, IUserMessageManager userMessageManager, IApplicationMessagingService applicationMessagingService) : base(httpClientFactory, authenticationRequest, connectivity, networkRequestCache, akavacheCache, exceptionChecker, userMessageManager, applicationMessagingService) { }

        /// <summary>
        /// Returns one page of history entries. Page 4 with fromDate equal to DateTime.MinValue
        /// requests clients/history?page=4 with no date filter.
        /// </summary>
        public async Task<IRight<PaginateData<CustomerHistoryRaw>>> Get(Uri serverUri, int page, DateTime fromDate)
        {
            // When offline, the method returns before any token is fetched.
            if (!IsConnected)
            {
                return Either.Left<PaginateData<CustomerHistoryRaw>>();
            }

            try
            {
                var token = await GetToken(serverUri);

                // Only a Left whose status is 401 satisfies the predicate, so RefreshToken is
                // linked to unauthorized results alone.
                var r = await RequestPolicy.RefreshTokenPolicy<IEither<int, PaginateData<CustomerHistoryRaw>>>(
        r => r.IsLeft && r.L == 401, () => RefreshToken(serverUri)).
        ExecuteAsync(async context =>
                {
                    using (var httpClient = HttpClientFactory.Create(serverUri))
                    {
                        httpClient.Timeout = Configuration.RequestTimeout;
                        httpClient.AddAccept("application/json");
                        // The header is taken from the context's "token" entry, and no
                        // Authorization header is sent if that entry is missing.
                        if (context.TryGetValue("token", out dynamic t))
                        {
                            httpClient.SetAuthorization("Bearer", t.ToString());
                        }

                        var parameter = string.Format("?page={0}", page);
                        // Any date other than DateTime.MinValue is sent in yyyy-MM-dd HH:mm:ss
                        // form with the invariant culture and URL-encoded, so the space becomes +
                        // and each colon becomes %3A.
                        if(fromDate != DateTime.MinValue)
                        {
                            parameter += "&fromDate=" + WebUtility.UrlEncode(fromDate.ToString("yyyy-MM-dd HH:mm:ss", System.Globalization.CultureInfo.InvariantCulture));
                        }
                        using (var response = await httpClient.GetAsync("query/api/v6/mobile/clients/history" + parameter).ConfigureAwait(false))
                        {
                            return await ParseResponse<PaginateData<CustomerHistoryRaw>>(response).ConfigureAwait(false);
                        }
                    }
                }, BuildPolicyContext(token));

                return r.ToR();
            }
            catch (Exception)
            {
                return Either.Left<PaginateData<CustomerHistoryRaw>>();
            }

        }
    }
}
