/*
 * Fetches intervention reports and their PDFs from the server, and sends report commands: create,
 * transfer to invoice, generate PDF, and company or client validation. The three JSON queries
 * share one pattern. They return Left when offline, read a token, then run the GET inside a policy
 * from RequestPolicy.RefreshTokenPolicy, which is given a 401 predicate and a RefreshToken
 * callback. ParseResponse builds each result, ToR converts it, and any exception becomes Left. The
 * commands build a request through HttpRequestFactory and pass it to TryExecute or
 * TryExecuteOnlineOnly, which decide how and when it is sent.
 */
using System;
using System.IO;
using System.Net;
using System.Net.Http;
using System.Threading.Tasks;
using Velvivio.DataSource.Authentication;
using Velvivio.DataSource.Cache;
using Velvivio.DataSource.Cache.Network;
using Velvivio.Model;
using Velvivio.Model.Document.Json;
using Velvivio.Model.HttpRequest.Base;
using Velvivio.Model.InterventionReport;
using Velvivio.Model.InterventionReport.Json;
using Velvivio.Model.InterventionReport.Raw;
using Velvivio.Model.InterventionReport;
using Velvivio.Model.Invoice.Json;
using Velvivio.Resource;
using Velvivio.Toolkit;
using Velvivio.Toolkit;
using Velvivio.Toolkit.Extensions;
using Velvivio.Toolkit.Http;
using Velvivio.Toolkit.Http.Factory;
using Velvivio.Toolkit.Messaging.Application;
using Velvivio.Toolkit.Network;
using Velvivio.Toolkit.UserMessage;
using Newtonsoft.Json;
using Polly;

namespace Velvivio.DataSource.InterventionReport
{
    /// <summary>
    /// Adds no state of its own; connectivity, token handling, parsing and request execution all
    /// come from RequestBase.
    /// </summary>
    public class InterventionReportRequest : RequestBase, IInterventionReportRequest
    {
        /// <summary>
        /// Hands every dependency to RequestBase unchanged.
        /// </summary>
        public InterventionReportRequest(
            IHttpClientFactory httpClientFactory,
            IAuthenticationRequest authenticationRequest,
            IConnectivity connectivity,
            INetworkRequestCache networkRequestCache,
            IAkavacheCache akavacheCache,
            IExceptionChecker exceptionChecker,
            IUserMessageManager userMessageManager,
            IApplicationMessagingService applicationMessagingService
        ) : base(httpClientFactory,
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
        /// Returns one page of reports; a fromDate equal to DateTime.MinValue means no date filter
        /// is sent.
        /// </summary>
        public async Task<IRight<PaginateData<InterventionReportRaw>>> Get(Uri serverUri, int page, DateTime fromDate)
        {
            // When offline, returns Left before any token lookup or network call.
            if (!IsConnected)
            {
                return Either.Left<PaginateData<InterventionReportRaw>>();
            }

            try
            {
                // The token is read once, before the policy runs, and reaches the request only
                // through the policy context built by BuildPolicyContext.
                var token = await GetToken(serverUri);

                // A parsed failure is a Left holding the HTTP status code, so only a Left equal to
                // 401 matches this predicate; other failures do not.
                var policy = RequestPolicy.RefreshTokenPolicy<IEither<int, PaginateData<InterventionReportRaw>>>(
                    r => r.IsLeft && r.L == 401,
                    () => RefreshToken(serverUri)
                );

                // The delegate may be invoked more than once by the policy, so everything it needs
                // is created inside it.
                return await policy.ExecuteAsync(async context =>
                {
                    // A fresh client per invocation, disposed when the delegate ends.
                    using var httpClient = HttpClientFactory.Create(serverUri);

                    httpClient.Timeout = Configuration.RequestTimeout;
                    httpClient.AddAccept("application/json");

                    // The token is read from the context key "token", not from the local variable;
                    // if the key is absent the request goes out with no Authorization header.
                    if (context.TryGetValue("token", out var authenticationToken))
                    {
                        httpClient.SetAuthorization("Bearer", authenticationToken.ToString());
                    }

                    // For page 3 and no date filter, the final path ends in "?page=3".
                    var query = $"?page={page}";

                    if (fromDate != DateTime.MinValue)
                    {
                        // The date is formatted with the invariant culture, so the digits and
                        // separators do not depend on device settings. WebUtility.UrlEncode then
                        // turns the space into "+" and each colon into "%3A".
                        query += $"&fromDate={WebUtility.UrlEncode(fromDate.ToString("yyyy-MM-dd HH:mm:ss", System.Globalization.CultureInfo.InvariantCulture))}";
                    }

                    // The path is relative; the client from HttpClientFactory.Create(serverUri)
                    // must resolve it.
                    using var response = await httpClient
                        .GetAsync($"query/api/v6/mobile/intervention/reports{query}")
                        .ConfigureAwait(false);

                    // ParseResponse yields an IEither whose Left carries the status code, which
                    // feeds the 401 predicate above.
                    return await ParseResponse<PaginateData<InterventionReportRaw>>(response)
                        .ConfigureAwait(false);
                }, BuildPolicyContext(token)).ToR();
            }
            catch (Exception)
            {
                // Any exception, including a timeout or a failure inside the token refresh, is
                // reported only as a Left with no detail.
                return Either.Left<PaginateData<InterventionReportRaw>>();
            }
        }

        /// <summary>
        /// Asks the server whether the given report can be validated; it follows the same offline
        /// check, token, policy and parse steps as Get.
        /// </summary>
        public async Task<IRight<InterventionReportValidateAvailableJson>> GetValidateAvailable(Uri serverUri, Guid interventionReportId)
        {
            if (!IsConnected)
            {
                return Either.Left<InterventionReportValidateAvailableJson>();
            }

            try
            {
                var token = await GetToken(serverUri);

                var policy = RequestPolicy.RefreshTokenPolicy<IEither<int, InterventionReportValidateAvailableJson>>(
                    r => r.IsLeft && r.L == 401,
                    () => RefreshToken(serverUri)
                );

                return await policy.ExecuteAsync(async context =>
                {
                    using var httpClient = HttpClientFactory.Create(serverUri);

                    httpClient.Timeout = Configuration.RequestTimeout;
                    httpClient.AddAccept("application/json");

                    if (context.TryGetValue("token", out var authenticationToken))
                    {
                        httpClient.SetAuthorization("Bearer", authenticationToken.ToString());
                    }

                    using var response = await httpClient
                        .GetAsync($"query/api/v6/mobile/intervention/report/{interventionReportId}/validate/available")
                        .ConfigureAwait(false);

                    return await ParseResponse<InterventionReportValidateAvailableJson>(response)
                        .ConfigureAwait(false);
                }, BuildPolicyContext(token)).ToR();
            }
            catch (Exception)
            {
                return Either.Left<InterventionReportValidateAvailableJson>();
            }
        }

        /// <summary>
        /// Fetches the report attached to an intervention, keyed by the intervention id rather than
        /// the report id.
        /// </summary>
        public async Task<IRight<InterventionReportRaw>> GetFromIntervention(Uri serverUri, Guid interventionId)
        {
            if (!IsConnected)
            {
                return Either.Left<InterventionReportRaw>();
            }

            try
            {
                var token = await GetToken(serverUri);

                var policy = RequestPolicy.RefreshTokenPolicy<IEither<int, InterventionReportRaw>>(
                    r => r.IsLeft && r.L == 401,
                    () => RefreshToken(serverUri)
                );

                return await policy.ExecuteAsync(async context =>
                {
                    using var httpClient = HttpClientFactory.Create(serverUri);

                    httpClient.Timeout = Configuration.RequestTimeout;
                    httpClient.AddAccept("application/json");

                    if (context.TryGetValue("token", out var authenticationToken))
                    {
                        httpClient.SetAuthorization("Bearer", authenticationToken.ToString());
                    }

                    using var response = await httpClient
                        .GetAsync($"query/api/v6/mobile/intervention/{interventionId}/report")
                        .ConfigureAwait(false);

                    return await ParseResponse<InterventionReportRaw>(response)
                        .ConfigureAwait(false);
                }, BuildPolicyContext(token)).ToR();
            }
            catch (Exception)
            {
                return Either.Left<InterventionReportRaw>();
            }
        }

        /// <summary>
        /// Unlike the JSON queries, this also requires the server to be reachable, sends no
        /// Authorization header and uses no refresh policy.
        /// </summary>
        public async Task<IRight<Stream>> DownloadPdf(Uri serverUri, Guid interventionReportId)
        {
            if (!IsConnected || !await Connectivity.IsRemoteReachable(serverUri))
            {
                return Either.Left<Stream>();
            }

            try
            {
                using var httpClient = HttpClientFactory.Create(serverUri);

                // Uses the file timeout rather than the normal request timeout.
                httpClient.Timeout = Configuration.FileRequestTimeout;

                // GetStreamAsync throws on a non-success status code, so an error response ends in
                // the catch below as Left.
                var pdfStream = await httpClient
                    .GetStreamAsync($"query/api/v1/intervention/report/print/{interventionReportId}")
                    .ConfigureAwait(false);

                // The body is copied into memory before the network stream and the client are
                // disposed, so the returned stream stays readable after this method returns.
                await using (pdfStream)
                {
                    var memory = await pdfStream.CopyToMemory();
                    return Either.Right<Stream>(memory);
                }
            }
            catch (Exception)
            {
                return Either.Left<Stream>();
            }
        }

        /// <summary>
        /// Returns the execution outcome together with a possible conflict body from the server.
        /// </summary>
        public async Task<(RequestResultEnum result, IRight<InterventionReportConflictJson> conflict)> New(Uri serverUri, IInterventionReportToCreate interventionReportToCreate)
        {
            var id = interventionReportToCreate.Id;
            var interventionId = interventionReportToCreate.InterventionId;

            // The id and the intervention id are passed to the factory beside the JSON body.
            var route = "command/v1/intervention/report";

            var request = HttpRequestFactory.CreateInterventionReport(
                RequestTypeEnum.Create,
                serverUri,
                route,
                InterventionReportJson.ToJson(interventionReportToCreate),
                id,
                interventionId
            );

            // There is no connectivity check here; TryExecute decides what happens when the device
            // is offline.
            return await this.TryExecute<InterventionReportConflictJson>(request).ConfigureAwait(false);
        }

        /// <summary>
        /// The route embeds the report id; the invoice id and intervention id are passed to the
        /// factory alongside the JSON body.
        /// </summary>
        public async Task<(RequestResultEnum result, IRight<InvoiceConflictJson> conflict)> TransferToInvoice(Uri serverUri, IInterventionReportToTransfer interventionReportToTransfer)
        {
            var route = "command/v1/mobile/intervention/report/" +
                        $"{interventionReportToTransfer.InterventionReportId}/transfer";

            var request = HttpRequestFactory.TransferInterventionReportToInvoice(
                RequestTypeEnum.Create,
                serverUri,
                route,
                InterventionReportToTransferJson.ToJson(interventionReportToTransfer),
                interventionReportToTransfer.InterventionReportId,
                interventionReportToTransfer.InvoiceId,
                interventionReportToTransfer.InterventionId
            );

            return await this.TryExecute<InvoiceConflictJson>(request).ConfigureAwait(false);
        }

        /// <summary>
        /// Builds a Post with no body; the two boolean arguments are passed to the factory as they
        /// stand.
        /// </summary>
        public async Task<bool> GeneratePdf(Uri serverUri, Guid interventionReportId)
        {
            var route = $"command/v1/intervention/report/{interventionReportId}/generate";

            var request = HttpRequestFactory.CreateInterventionReport(
                RequestTypeEnum.Post,
                serverUri,
                route,
                interventionReportId,
                false,
                true
            );

            // Only RequestResultEnum.Success maps to true; every other result gives false.
            return await TryExecute(request).ConfigureAwait(false) == RequestResultEnum.Success;
        }

        /// <summary>
        /// Marks the report as validated by the company, recording the time and the validating
        /// user.
        /// </summary>
        public async Task<bool> ValidateByCompany(
            Uri serverUri, 
            Guid interventionReportId,
            Guid interventionId,
            DateTime validateAt, 
            Guid userId,
            bool ignoreMultiRepairmenPrerequisites,
            bool onlineOnly
        ) {
            // validateAt is normalized by ToZeroUtc, and the user id is sent as its string form.
            var bodyContent = new DocumentValidationByCompanyJson {
                At = validateAt.ToZeroUtc(),
                By = userId.ToString(),
                IgnoreMultiRepairmenPrerequisites = ignoreMultiRepairmenPrerequisites,
            };

            var route = $"command/v1/intervention/report/{interventionReportId}/company/validation";
            // The body is serialized here, so the factory receives finished JSON text.
            var jsonValidationCompany = JsonConvert.SerializeObject(bodyContent);

            var request = HttpRequestFactory.CreateInterventionReport(
                RequestTypeEnum.Update,
                serverUri,
                route,
                jsonValidationCompany,
                interventionReportId,
                interventionId
            );
            
            // With onlineOnly set, the request goes through TryExecuteOnlineOnly instead of
            // TryExecute.
            if (onlineOnly)
            {
                return await this.TryExecuteOnlineOnly(request).ConfigureAwait(false) == RequestResultEnum.Success;
            }

            return await TryExecute(request).ConfigureAwait(false) == RequestResultEnum.Success;
        }

        /// <summary>
        /// Marks the report as validated by the client, carrying the signature image and the
        /// signer's name.
        /// </summary>
        public async Task<bool> ValidateByClient(
            Uri serverUri,
            Guid interventionReportId,
            Guid interventionId,
            DateTime validateAt, 
            Stream signature,
            string signedBy,
            bool ignoreMultiRepairmenPrerequisites,
            bool onlineOnly
        ) {
            
            // The whole signature stream is read into memory and Base64-encoded into the JSON
            // body; the stream itself is not disposed here.
            var bodyContent = new DocumentValidationByClientJson {
                At = validateAt.ToZeroUtc(),
                Signature = Convert.ToBase64String(signature.ReadAllBytes()),
                SignedBy = signedBy,
                IgnoreMultiRepairmenPrerequisites = ignoreMultiRepairmenPrerequisites,
            };

            // Same shape as the company route, but ends in client/validation.
            var route = $"command/v1/intervention/report/{interventionReportId}/client/validation";
            var jsonValidationClient = JsonConvert.SerializeObject(bodyContent);

            var request = HttpRequestFactory.CreateInterventionReport(
                RequestTypeEnum.Update,
                serverUri,
                route,
                jsonValidationClient,
                interventionReportId,
                interventionId
            );

            // The same online-only choice as in ValidateByCompany; either way, only Success yields
            // true.
            if (onlineOnly)
            {
                return await this.TryExecuteOnlineOnly(request).ConfigureAwait(false) == RequestResultEnum.Success;
            }
            
            return await TryExecute(request).ConfigureAwait(false) == RequestResultEnum.Success;
        }
    }
}
