/*
 * Sends invoice-item traffic to the server: two reads call the API right away, and five writes
 * only build a request and pass it to TryExecute. Each read checks IsConnected, gets a token with
 * GetToken, and then runs the HTTP call inside a RequestPolicy. That policy is given RefreshToken
 * for results that are a Left carrying 401, and the bearer value reaches the call through the
 * context from BuildPolicyContext. Reads turn any exception into an empty Left. Writes build a
 * command path from the invoice and item ids, serialize a body, and report true only when
 * TryExecute returns Success.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Threading.Tasks;
using Velvivio.DataSource.Authentication;
using Velvivio.DataSource.Cache;
using Velvivio.DataSource.Cache.Network;
using Velvivio.Model;
using Velvivio.Model.HttpRequest.Base;
using Velvivio.Model.Invoice.Item;
using Velvivio.Model.Invoice.Item.Json;
using Velvivio.Model.Validator;
using Velvivio.Resource;
using Velvivio.Toolkit;
using Velvivio.Toolkit.Http;
using Velvivio.Toolkit.Http.Factory;
using Velvivio.Toolkit.Messaging.Application;
using Velvivio.Toolkit.Network;
using Velvivio.Toolkit.UserMessage;
using Newtonsoft.Json;

namespace Velvivio.DataSource.Invoice
{
    public class InvoiceItemRequest : RequestBase, IInvoiceItemRequest
    {
        /// <summary>
        /// Only forwards its eight dependencies to RequestBase, which supplies IsConnected,
        /// GetToken, RefreshToken, ParseResponse, TryExecute and HttpClientFactory to the methods
        /// below.
        /// </summary>
        public InvoiceItemRequest(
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
        ///     Get invoice items
        /// </summary>
        /// <param name="serverUri"></param>
        /// <param name="page"></param>
        /// <param name="fromDate"></param>
        /// <returns></returns>
        public async Task<IRight<PaginateData<InvoiceItemJson>>> Get(Uri serverUri,
                                                                     int page,
                                                                     DateTime fromDate)
        {
            // When offline, the method returns a Left at once, so no token is fetched and no
            // request is sent.
            if (!IsConnected)
                return Either.Left<PaginateData<InvoiceItemJson>>();
            try
            {
                // GetToken runs inside the try, so a failure to obtain a token also ends in the
                // empty Left from the catch below.
                var token =
                    await GetToken(serverUri);

                // The predicate r.IsLeft && r.L == 401 marks which results the policy treats as an
                // expired token, and RefreshToken(serverUri) is the action it is given for them.
                // Other Left codes do not match the predicate. ToR turns the IEither<int, ...>
                // from the call into the IRight the caller receives.
                return await RequestPolicy
                             .RefreshTokenPolicy<IEither<int, PaginateData<InvoiceItemJson>>>(r => r.IsLeft && r.L == 401,
                                                 () => RefreshToken(serverUri))
                             .ExecuteAsync(async context =>
                              {
                                  // Each run of this lambda creates its own client and disposes it
                                  // when the run ends.
                                  using (var httpClient = HttpClientFactory.Create(serverUri))
                                  {
                                      httpClient.Timeout = Configuration.RequestTimeout;
                                      httpClient.AddAccept("application/json");
                                      // The bearer value is read from the policy context, not from
                                      // the captured token variable. If the key is missing, the
                                      // request goes out with no Authorization header.
                                      if (context.TryGetValue("token", out var tok))
                                          httpClient.SetAuthorization("Bearer",
                                                                      tok.ToString());

                                      // The page is always sent: page 2 with fromDate equal to
                                      // DateTime.MinValue gives just ?page=2.
                                      var query = $"?page={page}";
                                      // DateTime.MinValue means no date filter, so the parameter
                                      // is left out. Otherwise the fixed pattern and invariant
                                      // culture keep device settings from changing digits or
                                      // separators, and UrlEncode turns the space into + and each
                                      // colon into %3A.
                                      if (fromDate != DateTime.MinValue)
                                          query +=
                                              "&fromDate=" +
                                              WebUtility.UrlEncode(
                                                  fromDate.ToString("yyyy-MM-dd HH:mm:ss", System.Globalization.CultureInfo.InvariantCulture));

                                      using (var response =
                                          await httpClient.GetAsync($"query/api/v6/mobile/invoices/items{query}")
                                                          .ConfigureAwait(false))
                                      {
                                          // ParseResponse yields an IEither whose Left is an int,
                                          // and the policy predicate above compares that int with
                                          // 401.
                                          return await ParseResponse<PaginateData<InvoiceItemJson>>(response)
                                                     .ConfigureAwait(false);
                                      }
                                  }
                              },
                                         BuildPolicyContext(token))
                             .ToR();
            }
            catch (Exception)
            {
                // Any exception becomes a Left with no detail, so the caller cannot tell a timeout
                // from a parsing or token failure.
                return Either.Left<PaginateData<InvoiceItemJson>>();
            }
        }

        /// <summary>
        ///     Get invoice items
        /// </summary>
        /// <param name="serverUri"></param>
        /// <param name="invoiceId"></param>
        /// <returns></returns>
        public async Task<IRight<InvoicesItemsJson>> Get(Uri  serverUri,
                                                         Guid invoiceId)
        {
            // Uses the same connectivity gate as the paged read: when offline it returns an empty
            // Left and sends no request.
            if (!IsConnected)
                return Either.Left<InvoicesItemsJson>();
            try
            {
                var token =
                    await GetToken(serverUri);
                    
                // Uses the same 401 refresh setup as the paged read, but fetches all items of one
                // invoice with no page or date parameters.
                return await RequestPolicy
                             .RefreshTokenPolicy<IEither<int, InvoicesItemsJson>>(r => r.IsLeft && r.L == 401,
                                                 () => RefreshToken(serverUri))
                             .ExecuteAsync(async context =>
                              {
                                  using (var httpClient = HttpClientFactory.Create(serverUri))
                                  {
                                      httpClient.Timeout = Configuration.RequestTimeout;
                                      httpClient.AddAccept("application/json");
                                      if (context.TryGetValue("token", out var tok))
                                          httpClient.SetAuthorization("Bearer",
                                                                      tok.ToString());

                                      // The Guid is inserted with its default format, hyphenated
                                      // hex groups, as a path segment.
                                      using (var response =
                                          await httpClient.GetAsync($"query/api/v6/mobile/invoice/{invoiceId}/items")
                                                          .ConfigureAwait(false))
                                      {
                                          return await ParseResponse<InvoicesItemsJson>(response)
                                                     .ConfigureAwait(false);
                                      }
                                  }
                              },
                                         BuildPolicyContext(token))
                             .ToR();
            }
            catch (Exception)
            {
                // Every exception collapses into the same empty Left as the offline case.
                return Either.Left<InvoicesItemsJson>();
            }
        }

        /// <summary>
        ///     New invoice item
        /// </summary>
        /// <param name="serverUri"></param>
        /// <param name="item"></param>
        /// <returns></returns>
        public async Task<bool> New(Uri             serverUri,
                                    IInvoiceItem item)
        {
            var id = item.Id;
            var invoiceId = item.InvoiceId;
            // Create targets the invoice's item collection. The new item's id is not in the path,
            // but it is passed to the factory as id.
            var requestUri = $"command/v1/invoice/{invoiceId}/item";

            // The body comes from item.ToJson(true), and Update uses ToJson(false). Apart from the
            // request type and path, that flag is the only difference between the two calls.
            var request =
                HttpRequestFactory.CreateInvoiceItem(RequestTypeEnum.Create,
                                                     serverUri,
                                                     requestUri,
                                                     item.ToJson(true),
                                                     id,
                                                     invoiceId);

            // Any RequestResultEnum other than Success maps to false, so the caller gets no reason
            // for a failure.
            return await TryExecute(request).ConfigureAwait(false) ==
                   RequestResultEnum.Success;
        }

        /// <summary>
        ///     Update invoice item
        /// </summary>
        /// <param name="serverUri"></param>
        /// <param name="item"></param>
        /// <returns></returns>
        public async Task<bool> Update(Uri             serverUri,
                                       IInvoiceItem item)
        {
            var id = item.Id;
            var invoiceId = item.InvoiceId;
            // Update and Delete address a single item by putting both ids in the path.
            var requestUri =
                $"command/v1/invoice/{invoiceId}/item/{id}";

            // Uses the same factory call as New, with RequestTypeEnum.Update and the item-specific
            // path.
            var request =
                HttpRequestFactory.CreateInvoiceItem(RequestTypeEnum.Update,
                                                     serverUri,
                                                     requestUri,
                                                     item.ToJson(false),
                                                     id,
                                                     invoiceId);

            return await TryExecute(request).ConfigureAwait(false) ==
                   RequestResultEnum.Success;
        }

        /// <summary>
        /// Sends the order of the given items of one invoice in a single update request. Each item
        /// is projected into ReorderInvoiceItemJson, and the list is serialized with null
        /// properties omitted, so an empty list is sent as [].
        /// </summary>
        public async Task<bool> Reorder(Uri                        serverUri,
                                        Guid                       invoiceId,
                                        IList<IInvoiceItem> items)
        {
            var json = JsonConvert.SerializeObject(
                items
                   .Select(i => new ReorderInvoiceItemJson(i))
                   .ToList(),
                new JsonSerializerSettings
                {
                    NullValueHandling = NullValueHandling.Ignore,
                });
            var requestUri =
                $"command/v1/invoice/{invoiceId}/items/reorder";

            // Built with CreateInvoice and keyed only by invoiceId, because this request covers
            // many items and has no single item id to pass.
            var request =
                HttpRequestFactory.CreateInvoice(RequestTypeEnum.Update,
                                                 serverUri,
                                                 requestUri,
                                                 json,
                                                 invoiceId);

            return await TryExecute(request).ConfigureAwait(false) ==
                   RequestResultEnum.Success;
        }

        /// <summary>
        /// Sends the items together with the validator summary to the validate endpoint.
        /// ValidateInvoiceItemJson.ToJson builds the body from both.
        /// </summary>
        public async Task<bool> Validate(Uri                        serverUri,
                                         Guid                       invoiceId,
                                         IList<IInvoiceItem> items,
                                         IValidatorSummary          validator)
        {
            var json = ValidateInvoiceItemJson.ToJson(items,
                                                      validator);
            var requestUri =
                $"command/v1/invoice/{invoiceId}/items/validate";

            // Like Reorder, this request is keyed by the invoice alone through CreateInvoice.
            var request =
                HttpRequestFactory.CreateInvoice(RequestTypeEnum.Update,
                                                 serverUri,
                                                 requestUri,
                                                 json,
                                                 invoiceId);

            return await TryExecute(request).ConfigureAwait(false) ==
                   RequestResultEnum.Success;
        }

        /// <summary>
        ///     Delete invoice item
        /// </summary>
        /// <param name="serverUri"></param>
        /// <param name="item"></param>
        /// <returns></returns>
        public async Task<bool> Delete(Uri             serverUri,
                                       IInvoiceItem item)
        {
            var id = item.Id;
            var invoiceId = item.InvoiceId;
            var requestUri =
                $"command/v1/invoice/{invoiceId}/item/{id}";

            // Delete sends an empty string as the body. The trailing false is an argument that New
            // and Update do not pass.
            var request =
                HttpRequestFactory.CreateInvoiceItem(RequestTypeEnum.Delete,
                                                     serverUri,
                                                     requestUri,
                                                     string.Empty,
                                                     id,
                                                     invoiceId,
                                                     false);

            // As with the other writes, true means only that TryExecute reported Success.
            return await TryExecute(request).ConfigureAwait(false) ==
                   RequestResultEnum.Success;
        }
    }
}
