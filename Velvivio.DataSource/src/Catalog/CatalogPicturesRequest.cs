/*
 * Fetches paged picture metadata for part categories and for parts, and downloads single category
 * or part pictures as bytes. All four methods follow one sequence: return an empty Left when
 * IsConnected is false, get a token, then run the HTTP call through
 * RequestPolicy.RefreshTokenPolicy with a context built from that token, and turn the result into
 * an IRight with ToR. The listing methods send a page number and an optional fromDate filter and
 * parse the JSON into PaginateData. The download methods also check that the server is reachable,
 * and they decode the response body from base64. An exception inside the try ends in an empty
 * Left.
 */
using Velvivio.DataSource.Authentication;
using Velvivio.DataSource.Cache;
using Velvivio.DataSource.Cache.Network;
using Velvivio.Model.Catalog.Raw;
using Velvivio.Model.HttpRequest.Base;
using Velvivio.Model.PartCategory;
using Velvivio.Toolkit;
using Velvivio.Resource;
using Velvivio.Toolkit.Http;
using Velvivio.Toolkit.Http.Factory;
using Velvivio.Toolkit.Messaging.Application;
using System;
using System.Globalization;
using System.Net;
using System.Threading.Tasks;
using Velvivio.Model;
using Velvivio.Model.Part;
using Velvivio.Toolkit.Network;
using Velvivio.Toolkit.UserMessage;

namespace Velvivio.DataSource.Catalog
{
    public class CatalogPicturesRequest : RequestBase, ICatalogPicturesRequest
    {
        /// <summary>
        /// Passes every dependency to RequestBase. The class keeps no state of its own, so each
        /// call depends only on its arguments and the base members.
        /// </summary>
        public CatalogPicturesRequest(IHttpClientFactory httpClientFactory, IAuthenticationRequest authenticationRequest,
            IConnectivity connectivity, INetworkRequestCache networkRequestCache, IAkavacheCache akavacheCache, IExceptionChecker exceptionChecker, IUserMessageManager userMessageManager, IApplicationMessagingService applicationMessagingService) : base(httpClientFactory, authenticationRequest, connectivity, networkRequestCache, akavacheCache, exceptionChecker,userMessageManager, applicationMessagingService)
        {
        }

        /// <summary>
        /// Returns one page of category picture info. A fromDate equal to DateTime.MinValue leaves
        /// out the date filter, so page 2 with MinValue sends just "?page=2".
        /// </summary>
        public async Task<IRight<PaginateData<PartCategoryPictureInfoRaw>>> GetCategoryPictures(Uri serverUri, int page, DateTime fromDate)
        {
            // Only IsConnected is checked here. The download methods also check that the server is
            // reachable.
            if (!IsConnected) return Either.Left<PaginateData<PartCategoryPictureInfoRaw>>();

            try
            {
                // The token is fetched once, before the policy runs. The delegate reads it back
                // from the policy context under the key "token", not from this local variable.
                var token = await GetToken(serverUri);
                // The predicate matches only a Left that holds 401 Unauthorized and hands that
                // case to RefreshToken for the same server. The predicate matches no other status
                // code.
                return await RequestPolicy
                    .RefreshTokenPolicy<IEither<int, PaginateData<PartCategoryPictureInfoRaw>>>(r => r.IsLeft && r.L == (int)HttpStatusCode.Unauthorized, () => RefreshToken(serverUri))
                    .ExecuteAsync(async context =>
                    {
                        // The using declarations dispose the client and the response when the
                        // delegate returns, so the timeout and headers are set again on each
                        // execution.
                        using var httpClient = HttpClientFactory.Create(serverUri);
                        httpClient.Timeout = Configuration.RequestTimeout;
                        httpClient.AddAccept("application/json");
                        // If the context has no "token" entry, the request is sent without an
                        // Authorization header.
                        if (context.TryGetValue("token", out var tk)) httpClient.SetAuthorization("Bearer", tk.ToString());
                        var query = $"?page={page}";
                        // The date is formatted with the invariant culture so the device locale
                        // cannot change its digits or separators. It is then URL-encoded, which
                        // turns the space into '+' and each colon into %3A.
                        if (fromDate != DateTime.MinValue) query += "&fromDate=" + WebUtility.UrlEncode(fromDate.ToString("yyyy-MM-dd HH:mm:ss", CultureInfo.InvariantCulture));
                        using var response = await httpClient.GetAsync($"query/api/v6/mobile/categories/pictures{query}").ConfigureAwait(false);
                        return await ParseResponse<PaginateData<PartCategoryPictureInfoRaw>>(response).ConfigureAwait(false);
                    }, BuildPolicyContext(token)).ToR();
            }
            catch (Exception)
            {
                // Failures in GetToken, in the policy or in parsing all give the same empty Left,
                // so the caller cannot tell one cause from another.
                return Either.Left<PaginateData<PartCategoryPictureInfoRaw>>();
            }
        }

        public async Task<IRight<byte[]>> DownloadCategoryPictureFile(Uri serverUri, IPartCategoryPictureInfo picture)
        {
            // The reachability probe is awaited outside the try, so an exception it throws is not
            // turned into a Left here.
            if (!IsConnected || !await Connectivity.IsRemoteReachable(serverUri)) return Either.Left<byte[]>();

            try
            {
                var token = await GetToken(serverUri);
                return await RequestPolicy
                    .RefreshTokenPolicy<IEither<int, byte[]>>(r => r.IsLeft && r.L == (int)HttpStatusCode.Unauthorized, () => RefreshToken(serverUri))
                    .ExecuteAsync(async context =>
                    {
                        using var httpClient = HttpClientFactory.Create(serverUri);
                        // File downloads use FileRequestTimeout instead of the RequestTimeout used
                        // by the listing calls.
                        httpClient.Timeout = Configuration.FileRequestTimeout;
                        httpClient.AddAccept("image/png");
                        httpClient.AddAccept("image/jpeg");
                        if (context.TryGetValue("token", out var tk)) httpClient.SetAuthorization("Bearer", tk.ToString());
                        // The picture is addressed by its catalog id, its category id and its own
                        // id, all taken from the info object.
                        using var response = await httpClient
                            .GetAsync($"query/api/{IRequestVersion.V6}/mobile/catalog/{picture.CatalogId}/category/{picture.CategoryId}/picture/{picture.Id}")
                            .ConfigureAwait(false);
                        // The body is read as text and decoded with Convert.FromBase64String. The
                        // byte[] result therefore holds the decoded bytes, not the raw response
                        // text.
                        return await ParseResponseAsString(response, Convert.FromBase64String).ConfigureAwait(false);
                    }, BuildPolicyContext(token)).ToR();
            }
            catch (Exception)
            {
                return Either.Left<byte[]>();
            }
        }

        /// <summary>
        /// Uses the same paging and fromDate rules as GetCategoryPictures, but calls the parts
        /// pictures endpoint and parses PartPictureInfoRaw.
        /// </summary>
        public async Task<IRight<PaginateData<PartPictureInfoRaw>>> GetPartPictures(Uri serverUri, int page, DateTime fromDate)
        {
            if (!IsConnected) return Either.Left<PaginateData<PartPictureInfoRaw>>();

            try
            {
                var token = await GetToken(serverUri);
                return await RequestPolicy
                    .RefreshTokenPolicy<IEither<int, PaginateData<PartPictureInfoRaw>>>(r => r.IsLeft && r.L == (int)HttpStatusCode.Unauthorized, () => RefreshToken(serverUri))
                    .ExecuteAsync(async context =>
                    {
                        using var httpClient = HttpClientFactory.Create(serverUri);
                        httpClient.Timeout = Configuration.RequestTimeout;
                        httpClient.AddAccept("application/json");
                        if (context.TryGetValue("token", out var tk)) httpClient.SetAuthorization("Bearer", tk.ToString());
                        var query = $"?page={page}";
                        if (fromDate != DateTime.MinValue) query += "&fromDate=" + WebUtility.UrlEncode(fromDate.ToString("yyyy-MM-dd HH:mm:ss", CultureInfo.InvariantCulture));
                        using var response = await httpClient.GetAsync($"query/api/v6/mobile/parts/pictures{query}").ConfigureAwait(false);
                        return await ParseResponse<PaginateData<PartPictureInfoRaw>>(response).ConfigureAwait(false);
                    }, BuildPolicyContext(token)).ToR();
            }
            catch (Exception)
            {
                return Either.Left<PaginateData<PartPictureInfoRaw>>();
            }
        }

        /// <summary>
        /// Follows the same steps as DownloadCategoryPictureFile, including the reachability check
        /// outside the try and the base64 decoding.
        /// </summary>
        public async Task<IRight<byte[]>> DownloadPartPictureFile(Uri serverUri, IPartPictureInfo picture)
        {
            if (!IsConnected || !await Connectivity.IsRemoteReachable(serverUri)) return Either.Left<byte[]>();

            try
            {
                var token = await GetToken(serverUri);
                return await RequestPolicy
                    .RefreshTokenPolicy<IEither<int, byte[]>>(r => r.IsLeft && r.L == (int)HttpStatusCode.Unauthorized, () => RefreshToken(serverUri))
                    .ExecuteAsync(async context =>
                    {
                        using var httpClient = HttpClientFactory.Create(serverUri);
                        httpClient.Timeout = Configuration.FileRequestTimeout;
                        httpClient.AddAccept("image/png");
                        httpClient.AddAccept("image/jpeg");
                        if (context.TryGetValue("token", out var tk)) httpClient.SetAuthorization("Bearer", tk.ToString());
                        using var response = await httpClient
                            .GetAsync($"query/api/{IRequestVersion.V6}/mobile/catalog/{picture.CatalogId}/part/{picture.PartId}/picture/{picture.Id}")
                            .ConfigureAwait(false);
                        return await ParseResponseAsString(response, Convert.FromBase64String).ConfigureAwait(false);
                    }, BuildPolicyContext(token)).ToR();
            }
            catch (Exception)
            {
                return Either.Left<byte[]>();
            }
        }
    }
}
