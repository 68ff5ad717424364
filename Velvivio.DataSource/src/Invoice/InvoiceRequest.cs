/*
 * Wraps the server's invoice endpoints for the data layer: reads, PDF download, and commands that
 * create invoices or change their status, payment method or validation. The three JSON reads share
 * one path. Each checks connectivity, fetches a token, and runs a GET inside a refresh-token
 * policy that calls RefreshToken when the result is a Left holding 401. The token reaches the
 * request through the policy context under the key "token". Every read failure becomes a Left.
 * Commands are built by HttpRequestFactory and handed to the base class's TryExecute or
 * TryExecuteOnlineOnly, whose result is turned into a bool or a tuple.
 */
namespace Velvivio.DataSource.Invoice
{
    using Velvivio.DataSource.Authentication;
    using Velvivio.DataSource.Cache;
    using Velvivio.DataSource.Cache.Network;
    using Velvivio.Model;
    using Velvivio.Model.HttpRequest.Base;
    using Velvivio.Model.Invoice;
    using Velvivio.Model.Invoice.Json;
    using Velvivio.Model.Invoice.Raw;
    using Velvivio.Model.Invoice.Status;
    using Velvivio.Model.Invoice.PaymentMethod;
    using Velvivio.Resource;
    using Velvivio.Toolkit;
    using Velvivio.Toolkit.Extensions;
    using Velvivio.Toolkit.Http;
    using Velvivio.Toolkit.Http.Factory;
    using Velvivio.Toolkit.Messaging.Application;
    using Velvivio.Toolkit.Network;
    using Velvivio.Toolkit.UserMessage;
    using Newtonsoft.Json;
    using System;
    using System.Globalization;
    using System.IO;
    using System.Net;
    using System.Threading.Tasks;
    using Velvivio.Model.Document.Json;

    /// <summary>
    /// Gets its HTTP, token, cache and connectivity plumbing from RequestBase. The constructor does
    /// nothing but forward its dependencies there.
    /// </summary>
    public class InvoiceRequest : RequestBase, IInvoiceRequest
    {
        public InvoiceRequest(IHttpClientFactory httpClientFactory, IAuthenticationRequest authenticationRequest, IConnectivity connectivity, INetworkRequestCache networkRequestCache, IAkavacheCache akavacheCache, IExceptionChecker exceptionChecker, IUserMessageManager userMessageManager, IApplicationMessagingService applicationMessagingService)
            : base(httpClientFactory, authenticationRequest, connectivity, networkRequestCache, akavacheCache, exceptionChecker, userMessageManager, applicationMessagingService)
        {
        }
        /// <summary>
        /// Returns one page of invoices, optionally limited by fromDate. Offline, a failed response
        /// or any thrown exception all come back as a Left, so a caller cannot tell these apart.
        /// </summary>
        public async Task<IRight<PaginateData<InvoiceRaw>>> Get(Uri serverUri, int page, DateTime fromDate)
        {
            // Bails out before touching the network or the token store when there is no
            // connection.
            if (!IsConnected)
            {
                return Either.Left<PaginateData<InvoiceRaw>>();
            }

            try
            {
                // The token is fetched once, outside the policy, and passed in through
                // BuildPolicyContext. The lambda reads it back from the context rather than from
                // this local, so each attempt takes the header from whatever the context holds at
                // that moment.
                var token = await GetToken(serverUri);
                // The predicate looks only at Left results whose code is 401, and only those
                // trigger RefreshToken. ToR converts the awaited IEither<int, T> into the IRight
                // this method returns.
                return await RequestPolicy.RefreshTokenPolicy<IEither<int, PaginateData<InvoiceRaw>>>(r => r.IsLeft && r.L == 401, () => RefreshToken(serverUri))
                    .ExecuteAsync(async (context) =>
                    {
                        // A fresh client is created on each policy attempt. That is why the
                        // timeout and headers below are set on every execution.
                        using var httpClient = HttpClientFactory.Create(serverUri);
                        // HttpClient rejects a Timeout change once it has started a request, so
                        // this must stay before GetAsync.
                        httpClient.Timeout = Configuration.RequestTimeout;

                        httpClient.AddAccept("application/json");
                        // If the context has no "token" entry, the request goes out without an
                        // Authorization header.
                        if (context.TryGetValue("token", out var token))
                        {
                            httpClient.SetAuthorization("Bearer", token.ToString());
                        }

                        string queryString = $"?page={page}";
                        // DateTime.MinValue means "no date filter". For page 2 with MinValue, the
                        // query is just "?page=2".
                        if (fromDate != DateTime.MinValue)
                        {
                            // The invariant culture keeps the digits and separators independent of
                            // device settings. UrlEncode turns the space into "+" and each colon
                            // into "%3A".
                            queryString = $"{queryString}&fromDate={WebUtility.UrlEncode(fromDate.ToString("yyyy-MM-dd HH:mm:ss", CultureInfo.InvariantCulture))}";
                        }

                        // The response is disposed only after ParseResponse has finished reading
                        // it.
                        using var response = await httpClient.GetAsync($"query/api/v6/mobile/invoices{queryString}").ConfigureAwait(false);
                        return await ParseResponse<PaginateData<InvoiceRaw>>(response).ConfigureAwait(false);
                    }, BuildPolicyContext(token))
                    .ToR();
            }
            catch (Exception)
            {
                return Either.Left<PaginateData<InvoiceRaw>>();
            }
        }

        /// <summary>
        /// Asks the server whether the invoice can be validated. It follows the same offline,
        /// token, 401 and exception rules as Get.
        /// </summary>
        public async Task<IRight<InvoiceValidateAvailableJson>> GetValidateAvailable(Uri serverUri, Guid invoiceId)
        {
            if (!IsConnected)
            {
                return Either.Left<InvoiceValidateAvailableJson>();
            }

            try
            {
                var token = await GetToken(serverUri);
                return await RequestPolicy.RefreshTokenPolicy<IEither<int, InvoiceValidateAvailableJson>>(r => r.IsLeft && r.L == 401, () => RefreshToken(serverUri))
                    .ExecuteAsync(async (context) =>
                    {
                        using var httpClient = HttpClientFactory.Create(serverUri);
                        httpClient.Timeout = Configuration.RequestTimeout;

                        httpClient.AddAccept("application/json");
                        if (context.TryGetValue("token", out var token))
                        {
                            httpClient.SetAuthorization("Bearer", token.ToString());
                        }

                        using var response = await httpClient.GetAsync($"query/api/v6/mobile/invoice/{invoiceId}/validate/available").ConfigureAwait(false);
                        return await ParseResponse<InvoiceValidateAvailableJson>(response).ConfigureAwait(false);
                    }, BuildPolicyContext(token))
                    .ToR();
            }
            catch (Exception)
            {
                return Either.Left<InvoiceValidateAvailableJson>();
            }
        }

        /// <summary>
        /// Fetches the invoice attached to an intervention, with the same failure handling as Get.
        /// </summary>
        public async Task<IRight<InvoiceRaw>> GetFromIntervention(Uri serverUri, Guid interventionId)
        {
            if (!IsConnected)
            {
                return Either.Left<InvoiceRaw>();
            }

            try
            {
                var token = await GetToken(serverUri);
                return await RequestPolicy.RefreshTokenPolicy<IEither<int, InvoiceRaw>>(r => r.IsLeft && r.L == 401, () => RefreshToken(serverUri))
                    .ExecuteAsync(async (context) =>
                    {
                        using var httpClient = HttpClientFactory.Create(serverUri);
                        httpClient.Timeout = Configuration.RequestTimeout;

                        httpClient.AddAccept("application/json");
                        if (context.TryGetValue("token", out var token))
                        {
                            httpClient.SetAuthorization("Bearer", token.ToString());
                        }

                        using var response = await httpClient.GetAsync($"query/api/v6/mobile/intervention/{interventionId}/invoice").ConfigureAwait(false);
                        return await ParseResponse<InvoiceRaw>(response).ConfigureAwait(false);
                    }, BuildPolicyContext(token))
                    .ToR();
            }
            catch (Exception)
            {
                return Either.Left<InvoiceRaw>();
            }
        }

        public async Task<IRight<Stream>> DownloadPdf(Uri serverUri, Guid invoiceId)
        {
            // Unlike the JSON reads, this also requires the server to be reachable. It sets no
            // Authorization header and uses no token-refresh policy.
            if (!IsConnected || !await Connectivity.IsRemoteReachable(serverUri))
            {
                return Either.Left<Stream>();
            }

            try
            {
                using var httpClient = HttpClientFactory.Create(serverUri);
                // Uses the file timeout, not the JSON request timeout, because the PDF body can be
                // large.
                httpClient.Timeout = Configuration.FileRequestTimeout;

                var pdfStream = await httpClient.GetStreamAsync($"query/api/v1/invoice/print/{invoiceId}").ConfigureAwait(false);
                // The body is buffered into memory before the network stream and client are
                // disposed. The returned stream therefore stays readable after this method exits.
                await using (pdfStream)
                {
                    var pdf = await pdfStream.CopyToMemory();
                    return Either.Right(pdf as Stream);
                }
            }
            catch (Exception)
            {
                return Either.Left<Stream>();
            }
        }

        /// <summary>
        /// Sends a create command that carries both the new invoice id and its intervention id. The
        /// outcome and any conflict payload come straight from
        /// TryExecute&lt;InvoiceConflictJson&gt;. This method adds no connectivity check or catch
        /// of its own.
        /// </summary>
        public async Task<(RequestResultEnum result, IRight<InvoiceConflictJson> conflict)> NewForIntervention(Uri serverUri, IInvoiceForInterventionToCreate invoiceToCreate)
        {
            var entityId = invoiceToCreate.Id;
            var interventionId = invoiceToCreate.InterventionId;
            var uri = "command/v1/invoice";
            var request = HttpRequestFactory.CreateInvoiceForIntervention(RequestTypeEnum.Create, serverUri, uri, InvoiceForInterventionCreateJson.ToJson(invoiceToCreate), entityId, interventionId, true);

            return await TryExecute<InvoiceConflictJson>(request).ConfigureAwait(false);
        }
        
        /// <summary>
        /// Any RequestResultEnum other than Success collapses to false, so the caller loses the
        /// specific failure reason.
        /// </summary>
        public async Task<bool> UpdateStatus(Uri serverUri, Guid invoiceId, InvoiceStatusEnum status)
        {
            var uri = string.Format("command/v1/invoice/{0}/status", invoiceId);
            // The status enum is serialised through InvoiceStatusJson.ToJson and targets the
            // invoice's "status" sub-resource.
            var request = HttpRequestFactory.CreateInvoice(RequestTypeEnum.Update, serverUri, uri, InvoiceStatusJson.ToJson(status), invoiceId, true, true);

            var requestResult = await TryExecute(request).ConfigureAwait(false);
            return requestResult == RequestResultEnum.Success;
        }

        public async Task<bool> UpdatePaymentMethod(Uri serverUri, Guid invoiceId, InvoicePaymentMethodEnum paymentMethod)
        {
            var uri = string.Format("command/v1/invoice/{0}/payment", invoiceId);
            // Same shape as UpdateStatus, but it sends the payment method to the "payment"
            // sub-resource.
            var request = HttpRequestFactory.CreateInvoice(RequestTypeEnum.Update, serverUri, uri, InvoiceUpdatePaymentMethodJson.ToJson(paymentMethod), invoiceId, true, true);

            var requestResult = await TryExecute(request).ConfigureAwait(false);
            return requestResult == RequestResultEnum.Success;
        }

        public async Task<bool> GeneratePdf(Uri serverUri, Guid invoiceId)
        {
            var uri = string.Format("command/v1/invoice/{0}/generate", invoiceId);
            // Uses the CreateInvoice overload without a body argument, because the generate
            // command carries no payload.
            var request = HttpRequestFactory.CreateInvoice(RequestTypeEnum.Create, serverUri, uri, invoiceId, false, true);

            var requestResult = await TryExecute(request).ConfigureAwait(false);
            return requestResult == RequestResultEnum.Success;
        }

        /// <summary>
        /// Records company-side validation. The timestamp goes through ToZeroUtc and the user id is
        /// sent as a string.
        /// </summary>
        public async Task<bool> ValidateByCompany(Uri serverUri, Guid invoiceId, Guid? interventionId, DateTime validateAt, Guid userId, bool ignoreMultiRepairmenPrerequisites, bool onlineOnly)
        {
            var data = new DocumentValidationByCompanyJson
            {
                At = validateAt.ToZeroUtc(),
                By = userId.ToString(),
                IgnoreMultiRepairmenPrerequisites = ignoreMultiRepairmenPrerequisites,
            };

            var uri = string.Format("command/v1/invoice/{0}/company/validation", invoiceId);
            // When an intervention id is present, the request is built with the intervention-aware
            // factory. Otherwise the plain invoice factory is used. The URI and body are the same
            // in both cases.
            var request = interventionId.HasValue ?
                HttpRequestFactory.CreateInvoiceForIntervention(RequestTypeEnum.Update, serverUri, uri, JsonConvert.SerializeObject(data), invoiceId, interventionId.Value, true) :
                HttpRequestFactory.CreateInvoice(RequestTypeEnum.Update, serverUri, uri, JsonConvert.SerializeObject(data), invoiceId, true, true);

            // onlineOnly selects TryExecuteOnlineOnly; otherwise TryExecute runs. In both cases
            // only Success counts as true.
            if (onlineOnly)
            {
                return await TryExecuteOnlineOnly(request).ConfigureAwait(false) == RequestResultEnum.Success;
            }
            else
            {
                return await TryExecute(request).ConfigureAwait(false) == RequestResultEnum.Success;
            }
        }
        
        /// <summary>
        /// Records client-side validation with a signature image. There is no try/catch here, so an
        /// exception from reading or encoding the signature reaches the caller before any request
        /// is built.
        /// </summary>
        public async Task<bool> ValidateByClient(Uri serverUri, Guid invoiceId, Guid? interventionId, DateTime validateAt, Stream signature, string signedBy, bool ignoreMultiRepairmenPrerequisites, bool onlineOnly)
        {
            var data = new DocumentValidationByClientJson
            {
                At = validateAt.ToZeroUtc(),
                Signature = Convert.ToBase64String(signature.ReadAllBytes()),
                SignedBy = signedBy,
                IgnoreMultiRepairmenPrerequisites = ignoreMultiRepairmenPrerequisites,
            };

            var uri = string.Format("command/v1/invoice/{0}/client/validation", invoiceId);
            // Picks the factory by interventionId in the same way as ValidateByCompany.
            var request = interventionId.HasValue ?
                HttpRequestFactory.CreateInvoiceForIntervention(RequestTypeEnum.Update, serverUri, uri, JsonConvert.SerializeObject(data), invoiceId, interventionId.Value, true) :
                HttpRequestFactory.CreateInvoice(RequestTypeEnum.Update, serverUri, uri, JsonConvert.SerializeObject(data), invoiceId, true, true);
            
            // The onlineOnly switch behaves as in ValidateByCompany.
            if (onlineOnly)
            {
                return await TryExecuteOnlineOnly(request).ConfigureAwait(false) == RequestResultEnum.Success;
            }
            else
            {
                return await TryExecute(request).ConfigureAwait(false) == RequestResultEnum.Success;
            }
        }
    }
}
