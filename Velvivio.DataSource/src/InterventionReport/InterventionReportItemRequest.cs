/*
 * Wraps the server endpoints for intervention report items: two reads from the query API and four
 * writes to the command API. Each read checks connectivity, fetches a token, and runs its GET
 * under a refresh-token policy that reacts to a 401 Left by calling RefreshToken, then converts
 * the int-or-data result with ToR. Each write builds an IHttpRequest through HttpRequestFactory
 * and reports true only when TryExecute returns RequestResultEnum.Success. The client factory,
 * token handling, response parsing and request execution all come from RequestBase.
 */
using Velvivio.DataSource.Authentication;
using Velvivio.DataSource.Cache;
using Velvivio.DataSource.Cache.Network;
using Velvivio.Model.HttpRequest.Base;
using Velvivio.Model.InterventionReport.Item;
using Velvivio.Model.InterventionReport.Item.Json;
using Velvivio.Model;
using Velvivio.Model.Validator;
using Velvivio.Resource;
using Velvivio.Toolkit;
using Velvivio.Toolkit.Http;
using Velvivio.Toolkit.Http.Factory;
using Velvivio.Toolkit.Messaging.Application;
using Velvivio.Toolkit.Network;
using Velvivio.Toolkit.UserMessage;
using Newtonsoft.Json;
using Polly;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Threading.Tasks;

namespace Velvivio.DataSource.InterventionReport
{
    public class InterventionReportItemRequest : RequestBase, IInterventionReportItemRequest
    {
        public InterventionReportItemRequest(IHttpClientFactory httpClientFactory, IAuthenticationRequest authenticationRequest, IConnectivity connectivity, INetworkRequestCache networkRequestCache, IAkavacheCache akavacheCache, IExceptionChecker exceptionChecker, IUserMessageManager userMessageManager, IApplicationMessagingService applicationMessagingService)
            : base(httpClientFactory, authenticationRequest, connectivity, networkRequestCache, akavacheCache, exceptionChecker, userMessageManager, applicationMessagingService) { }

        /// <summary>
        /// Returns paginated list of <see cref="InterventionReportItemJson"/>
        /// </summary>
        public async Task<IRight<PaginateData<InterventionReportItemJson>>> Get(Uri serverUri, int page, DateTime fromDate)
        {
            // When offline, return an empty Left at once, without fetching a token or touching the
            // network.
            if (!IsConnected)
            {
                return Either.Left<PaginateData<InterventionReportItemJson>>();
            }

            try
            {
                // The token is fetched inside the try, so a failure here also ends in the
                // catch-all Left.
                string token = await GetToken(serverUri);

                // The policy gets two things: a predicate that matches a Left holding 401, and a
                // delegate that refreshes the token for the same server. The request body runs
                // under that policy with a context built from the token.
                return (await RequestPolicy.RefreshTokenPolicy<IEither<int, PaginateData<InterventionReportItemJson>>>(
                                      r => r.IsLeft && r.L == 401,
                                      () => RefreshToken(serverUri))
                                  .ExecuteAsync(
                                      async (context) =>
                                      {
                                          using IHttpClient httpClient = HttpClientFactory.Create(serverUri);
                                          httpClient.Timeout = Configuration.RequestTimeout;
                                          httpClient.AddAccept("application/json");

                                          // The bearer header comes from the policy context, not
                                          // from the local token variable. If the context has no
                                          // "token" entry, the GET is sent without authorization.
                                          if (context.TryGetValue("token", out object tokenObject))
                                          {
                                              httpClient.SetAuthorization("Bearer", tokenObject.ToString());
                                          }

                                          // For example, page 3 with fromDate left at
                                          // DateTime.MinValue sends just "?page=3".
                                          string query = $"?page={page}";
                                          // DateTime.MinValue means no lower bound, so the
                                          // fromDate parameter is left out entirely.
                                          if (fromDate != DateTime.MinValue)
                                          {
                                              // The fixed 24-hour pattern and invariant culture
                                              // keep the value independent of the device locale.
                                              // UrlEncode then turns the space into '+' and each
                                              // colon into %3A.
                                              query += $"&fromDate={WebUtility.UrlEncode(fromDate.ToString("yyyy-MM-dd HH:mm:ss", System.Globalization.CultureInfo.InvariantCulture))}";
                                          }

                                          using IHttpResponseMessage response = await httpClient.GetAsync($"query/api/v6/mobile/intervention/reports/items{query}")
                                                                                                .ConfigureAwait(false);
                                          // ParseResponse yields an IEither whose int Left is what
                                          // the policy predicate compares with 401.
                                          return await ParseResponse<PaginateData<InterventionReportItemJson>>(response)
                                                      .ConfigureAwait(false);
                                      },
                                      BuildPolicyContext(token))).ToR();
            }
            catch (Exception) { return Either.Left<PaginateData<InterventionReportItemJson>>(); }
        }

        /// <summary>
        /// Returns the items of an intervention report
        /// </summary>
        public async Task<IRight<InterventionReportItemsJson>> Get(Uri serverUri, Guid interventionReportId)
        {
            // Same flow as the paginated Get, but for a single report: the report id goes in the
            // path, and there is no page or date query.
            if (!IsConnected)
            {
                return Either.Left<InterventionReportItemsJson>();
            }

            // Any exception, from the token fetch, the policy or parsing, is swallowed and becomes
            // an empty Left.
            try
            {
                string token = await GetToken(serverUri);

                return (await RequestPolicy.RefreshTokenPolicy<IEither<int, InterventionReportItemsJson>>(
                                      r => r.IsLeft && r.L == 401,
                                      () => RefreshToken(serverUri))
                                  .ExecuteAsync(
                                      async (context) =>
                                      {
                                          using IHttpClient httpClient = HttpClientFactory.Create(serverUri);
                                          httpClient.Timeout = Configuration.RequestTimeout;
                                          httpClient.AddAccept("application/json");

                                          if (context.TryGetValue("token", out object tokenObject))
                                          {
                                              httpClient.SetAuthorization("Bearer", tokenObject.ToString());
                                          }

                                          using IHttpResponseMessage response = await httpClient.GetAsync($"query/api/v6/mobile/intervention/report/{interventionReportId}/items")
                                                                                                .ConfigureAwait(false);
                                          return await ParseResponse<InterventionReportItemsJson>(response)
                                                      .ConfigureAwait(false);
                                      },
                                      BuildPolicyContext(token))).ToR();
            }
            catch (Exception) { return Either.Left<InterventionReportItemsJson>(); }
        }

        /// <summary>
        /// New item
        /// </summary>
        public async Task<bool> New(Uri serverUri, IInterventionReportItem item)
        {
            // New posts to the report's item collection path, while Update and Delete address the
            // item by its own id.
            Guid interventionReportItemId = item.Id;
            Guid interventionReportId = item.InterventionReportId;
            string uri = $"command/v1/intervention/report/{interventionReportId}/item";

            // Note the differences between the calls. New serializes with ToJson(true) and Update
            // with ToJson(false). The final flag is true for both New and Update, but false for
            // Delete.
            IHttpRequest newRequest = HttpRequestFactory.CreateInterventionReportItem(RequestTypeEnum.Create, serverUri, uri, item.ToJson(true), interventionReportItemId, interventionReportId, true);
            // No IsConnected check is made before TryExecute. Any result other than Success maps
            // to false.
            return await TryExecute(newRequest).ConfigureAwait(false) == RequestResultEnum.Success;
        }

        /// <summary>
        /// Update
        /// </summary>
        public async Task<bool> Update(Uri serverUri, IInterventionReportItem item)
        {
            Guid interventionReportItemId = item.Id;
            Guid interventionReportId = item.InterventionReportId;
            string uri = $"command/v1/intervention/report/{interventionReportId}/item/{interventionReportItemId}";

            IHttpRequest updateRequest = HttpRequestFactory.CreateInterventionReportItem(RequestTypeEnum.Update, serverUri, uri, item.ToJson(false), interventionReportItemId, interventionReportId, true);
            return await TryExecute(updateRequest).ConfigureAwait(false) == RequestResultEnum.Success;
        }

        /// <summary>
        /// Reorder
        /// </summary>
        public async Task<bool> Reorder(Uri serverUri, Guid interventionReportId, IList<IInterventionReportItem> items)
        {
            // The serialized array keeps the order of items, and null properties are dropped from
            // each entry. An empty list serializes to "[]".
            string itemsJson = JsonConvert.SerializeObject(items.Select(i => new ReorderInterventionReportItemJson(i)).ToList(), new JsonSerializerSettings() { NullValueHandling = NullValueHandling.Ignore });
            string uri = $"command/v1/intervention/report/{interventionReportId}/items/reorder";

            // This request is built with CreateInterventionReport rather than
            // CreateInterventionReportItem. It is keyed to the report id, with Guid.Empty in the
            // second id slot.
            IHttpRequest reorderRequest = HttpRequestFactory.CreateInterventionReport(RequestTypeEnum.Update, serverUri, uri, itemsJson, interventionReportId, Guid.Empty, true, false);
            return await TryExecute(reorderRequest).ConfigureAwait(false) == RequestResultEnum.Success;
        }

        /// <summary>
        /// Validate items
        /// </summary>
        public async Task<bool> Validate(Uri serverUri, Guid interventionReportId, IList<IInterventionReportItem> items, IValidatorSummary validator)
        {
            // The body combines the items with the validator summary in a single JSON string.
            string json = ValidateInterventionReportItemJson.ToJson(items, validator);
            string uri = $"command/v1/intervention/report/{interventionReportId}/items/validate";

            // Built the same way as the reorder request; only the path and the payload differ.
            IHttpRequest validateRequest = HttpRequestFactory.CreateInterventionReport(RequestTypeEnum.Update, serverUri, uri, json, interventionReportId, Guid.Empty, true, false);
            return await TryExecute(validateRequest).ConfigureAwait(false) == RequestResultEnum.Success;
        }

        /// <summary>
        /// Delete 
        /// </summary>
        public async Task<bool> Delete(Uri serverUri, IInterventionReportItem item)
        {
            Guid interventionReportItemId = item.Id;
            Guid interventionReportId = item.InterventionReportId;
            string uri = $"command/v1/intervention/report/{interventionReportId}/item/{interventionReportItemId}";

            // Delete sends an empty body, and its final flag is false, unlike New and Update.
            IHttpRequest deleteRequest = HttpRequestFactory.CreateInterventionReportItem(RequestTypeEnum.Delete, serverUri, uri, string.Empty, interventionReportItemId, interventionReportId, false);
            return await TryExecute(deleteRequest).ConfigureAwait(false) == RequestResultEnum.Success;
        }
    }
}
