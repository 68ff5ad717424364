/*
 * Fetches one page of catalogs from the v6 mobile endpoint and returns it as an IRight of
 * PaginateData<CatalogRaw>, optionally limited by a fromDate filter. It follows the same sequence
 * as the picture requests: a connectivity check, a token, a refresh-on-401 policy around a new
 * HTTP client, JSON parsing, and an empty Left on any exception inside the try.
 */
using Velvivio.DataSource.Authentication;
using Velvivio.DataSource.Cache;
using Velvivio.DataSource.Cache.Network;
using Velvivio.Model.Catalog.Raw;
using Velvivio.Model.HttpRequest.Base;
using Velvivio.Toolkit;
using Velvivio.Toolkit.Messaging.Application;
using Velvivio.Toolkit.Http;
using Velvivio.Toolkit.Http.Factory;
using System;
using System.Net;
using System.Threading.Tasks;
using Velvivio.Resource;
using Velvivio.Model;
using Velvivio.Toolkit.Network;
using Velvivio.Toolkit.UserMessage;

namespace Velvivio.DataSource.Catalog
{
    public class CatalogRequest : RequestBase, ICatalogRequest
    {
        public CatalogRequest(IHttpClientFactory httpClientFactory, IAuthenticationRequest authenticationRequest,
            IConnectivity connectivity, INetworkRequestCache networkRequestCache, IAkavacheCache akavacheCache,
            IExceptionChecker exceptionChecker, IUserMessageManager userMessageManager, IApplicationMessagingService applicationMessagingService) : base(httpClientFactory,
            authenticationRequest, connectivity, networkRequestCache, akavacheCache, exceptionChecker, userMessageManager, applicationMessagingService)
        {
        }

        /// <summary>
        /// A fromDate of DateTime.MinValue leaves out the filter, so page 1 then sends just
        /// "?page=1".
        /// </summary>
        public async Task<IRight<PaginateData<CatalogRaw>>> Get(Uri serverUri, int page, DateTime fromDate)
        {
            if (!IsConnected) return Either.Left<PaginateData<CatalogRaw>>();

            try
            {
                var token = await GetToken(serverUri);
                // The policy matches only a Left whose code is 401 and passes that case to
                // RefreshToken for the same server URI.
                return await RequestPolicy
                    .RefreshTokenPolicy<IEither<int, PaginateData<CatalogRaw>>>(r => r.IsLeft && r.L == (int)HttpStatusCode.Unauthorized, () => RefreshToken(serverUri))
                    .ExecuteAsync(async context =>
                    {
                        using var httpClient = HttpClientFactory.Create(serverUri);
                        httpClient.Timeout = Configuration.RequestTimeout;
                        httpClient.AddAccept("application/json");
                        // The bearer token comes from the policy context that BuildPolicyContext
                        // filled. Without that entry, no Authorization header is set.
                        if (context.TryGetValue("token", out var tk)) httpClient.SetAuthorization("Bearer", tk.ToString());
                        var query = $"?page={page}";
                        // The invariant culture keeps the "yyyy-MM-dd HH:mm:ss" text the same on
                        // every device locale before it is URL-encoded.
                        if (fromDate != DateTime.MinValue) query += "&fromDate=" + WebUtility.UrlEncode(fromDate.ToString("yyyy-MM-dd HH:mm:ss", System.Globalization.CultureInfo.InvariantCulture));
                        using var response = await httpClient.GetAsync($"query/api/{IRequestVersion.V6}/mobile/catalogs{query}").ConfigureAwait(false);
                        return await ParseResponse<PaginateData<CatalogRaw>>(response).ConfigureAwait(false);
                    }, BuildPolicyContext(token)).ToR();
            }
            catch (Exception)
            {
                // Failures from GetToken, from the policy or from parsing all end in the same
                // empty Left.
                return Either.Left<PaginateData<CatalogRaw>>();
            }
        }
    }
}
