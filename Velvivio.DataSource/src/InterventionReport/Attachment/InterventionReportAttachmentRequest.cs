/*
 * Reads and writes report attachments on the server. The two Get methods and
 * DownloadAttachmentFile run at once: each checks connectivity, takes a token, and sends one GET
 * inside a Polly policy that refreshes the token on a 401. The result is an IRight whose left side
 * means no data. New, Update and Delete only build a request through HttpRequestFactory and hand
 * it to TryExecute from RequestBase, so the caller gets just a success flag. The download takes
 * the report and attachment ids from an IInterventionReportAttachmentInfo, the same kind of object
 * the writes take.
 */
using System;
using System.Net;
using System.Net.Http;
using System.Threading.Tasks;
using Velvivio.DataSource.Authentication;
using Velvivio.DataSource.Cache;
using Velvivio.DataSource.Cache.Network;
using Velvivio.Model;
using Velvivio.Model.HttpRequest.Base;
using Velvivio.Model.InterventionReport.Attachment;
using Velvivio.Model.InterventionReport.Attachment.Json;
using Velvivio.Model.InterventionReport;
using Velvivio.Resource;
using Velvivio.Toolkit;
using Velvivio.Toolkit;
using Velvivio.Toolkit.Extensions;
using Velvivio.Toolkit.Http;
using Velvivio.Toolkit.Http.Factory;
using Velvivio.Toolkit.Messaging.Application;
using Velvivio.Toolkit.Network;
using Velvivio.Toolkit.UserMessage;
using Polly;

namespace Velvivio.DataSource.InterventionReport.Attachment
{
    /// <summary>
    /// Server requests for report attachments. They follow the same offline, token refresh and
    /// left-on-failure pattern as the report requests.
    /// </summary>
    public class InterventionReportAttachmentRequest : RequestBase, IInterventionReportAttachmentRequest
    {
        /// <summary>
        /// Every dependency goes straight to RequestBase, and this class keeps no state of its own,
        /// so instances can be shared between calls.
        /// </summary>
        public InterventionReportAttachmentRequest(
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
        /// Fetches one page of attachment metadata across all reports. A fromDate of
        /// DateTime.MinValue sends no date filter.
        /// </summary>
        public async Task<IRight<PaginateData<InterventionReportAttachmentJson>>> Get(Uri serverUri, int page, DateTime fromDate)
        {
            // Going offline returns left before any token is fetched or any client is built.
            if (!IsConnected)
            {
                return Either.Left<PaginateData<InterventionReportAttachmentJson>>();
            }

            // Any exception from the token fetch, the policy, the HTTP call or the parsing ends in
            // the same left value. A timeout therefore looks the same to the caller as a bad
            // response.
            try
            {
                // The token is fetched once, before the policy exists, and only seeds the context
                // that BuildPolicyContext builds below.
                var token = await GetToken(serverUri);

                // A 401 result triggers RefreshToken and then one more run of the delegate, which
                // reads the token from the policy context.
                var policy = RequestPolicy.RefreshTokenPolicy<IEither<int, PaginateData<InterventionReportAttachmentJson>>>(
                    r => r.IsLeft && r.L == 401,
                    () => RefreshToken(serverUri)
                );

                // The policy returns the last attempt's IEither, with a status code on the left,
                // and ToR turns it into the IRight return type.
                return await policy.ExecuteAsync(async context =>
                {
                    // A new client is made for each attempt and disposed when the delegate ends,
                    // so a retry starts without the old Authorization header.
                    using var httpClient = HttpClientFactory.Create(serverUri);

                    // Metadata calls use the shorter RequestTimeout; only the file download uses
                    // FileRequestTimeout.
                    httpClient.Timeout = Configuration.RequestTimeout;
                    httpClient.AddAccept("application/json");

                    // With no token in the context the request goes out without authorization, and
                    // a 401 then sets off the refresh path.
                    if (context.TryGetValue("token", out var authenticationToken))
                    {
                        httpClient.SetAuthorization("Bearer", authenticationToken.ToString());
                    }

                    // The page number is sent as given, so page 3 gives "?page=3".
                    var query = $"?page={page}";

                    // The invariant culture keeps the digits and separators the same on every
                    // device culture, and HH gives a 24-hour clock.
                    if (fromDate != DateTime.MinValue)
                    {
                        // The date contains a space and colons, so it is URL-encoded before it
                        // goes into the query string.
                        query += $"&fromDate={WebUtility.UrlEncode(fromDate.ToString("yyyy-MM-dd HH:mm:ss", System.Globalization.CultureInfo.InvariantCulture))}";
                    }

                    // The response is disposed only when the delegate returns, after ParseResponse
                    // has finished reading it.
                    using var response = await httpClient
                        .GetAsync($"query/api/v6/mobile/intervention/reports/attachments{query}")
                        .ConfigureAwait(false);

                    // The left side of the parsed result holds the HTTP status code, and that code
                    // is what the 401 check in the policy looks at.
                    return await ParseResponse<PaginateData<InterventionReportAttachmentJson>>(response)
                        .ConfigureAwait(false);
                }, BuildPolicyContext(token)).ToR();
            }
            catch (Exception)
            {
                return Either.Left<PaginateData<InterventionReportAttachmentJson>>();
            }
        }

        /// <summary>
        /// Lists the attachments of a single report.
        /// </summary>
        public async Task<IRight<InterventionReportAttachmentsJson>> Get(Uri serverUri, Guid interventionReportId)
        {
            // Unlike the paged Get, this call takes no page or date, and one request returns the
            // whole attachment list for the given report.
            if (!IsConnected)
            {
                return Either.Left<InterventionReportAttachmentsJson>();
            }

            try
            {
                var token = await GetToken(serverUri);

                var policy = RequestPolicy.RefreshTokenPolicy<IEither<int, InterventionReportAttachmentsJson>>(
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

                    // The report Guid goes into the path in its default hyphenated form.
                    using var response = await httpClient
                        .GetAsync($"query/api/v6/mobile/intervention/report/{interventionReportId}/attachments")
                        .ConfigureAwait(false);

                    return await ParseResponse<InterventionReportAttachmentsJson>(response)
                        .ConfigureAwait(false);
                }, BuildPolicyContext(token)).ToR();
            }
            catch (Exception)
            {
                return Either.Left<InterventionReportAttachmentsJson>();
            }
        }

        /// <summary>
        /// Needs the server to be reachable before a long file request starts. The file comes back
        /// as Base64 text and is decoded into bytes.
        /// </summary>
        public async Task<IRight<byte[]>> DownloadAttachmentFile(Uri serverUri, IInterventionReportAttachmentInfo attachment)
        {
            // The || short-circuits, so the remote reachability check is awaited only when the
            // device reports a connection.
            if (!IsConnected || !await Connectivity.IsRemoteReachable(serverUri))
            {
                return Either.Left<byte[]>();
            }

            try
            {
                var token = await GetToken(serverUri);

                var policy = RequestPolicy.RefreshTokenPolicy<IEither<int, byte[]>>(
                    r => r.IsLeft && r.L == 401,
                    () => RefreshToken(serverUri)
                );

                return await policy.ExecuteAsync(async context =>
                {
                    using var httpClient = HttpClientFactory.Create(serverUri);

                    // The longer file timeout lets large attachments finish before the client
                    // gives up.
                    httpClient.Timeout = Configuration.FileRequestTimeout;
                    // Each accepted file type is added as a separate Accept value.
                    httpClient.AddAccept("image/png");
                    httpClient.AddAccept("image/jpeg");
                    httpClient.AddAccept("application/pdf");
                    httpClient.AddAccept("application/vnd.ms-excel");
                    httpClient.AddAccept("application/vnd.openxmlformats-officedocument.spreadsheetml.sheet");
                    httpClient.AddAccept("application/msword");
                    httpClient.AddAccept("application/vnd.openxmlformats-officedocument.wordprocessingml.document");
                    httpClient.AddAccept("application/vnd.oasis.opendocument.spreadsheet");
                    httpClient.AddAccept("application/vnd.oasis.opendocument.text");
                    httpClient.AddAccept("text/rtf");
                    // If the server's content type matches none of these values, the call can
                    // still come back as a left status, which the 401 check passes through.
                    httpClient.AddAccept("text/plain");

                    if (context.TryGetValue("token", out var authenticationToken))
                    {
                        httpClient.SetAuthorization("Bearer", authenticationToken.ToString());
                    }

                    // Both ids come from the attachment object, so it must carry its report id as
                    // well as its own id.
                    using var response = await httpClient
                        .GetAsync($"query/api/v6/mobile/intervention/report/{attachment.InterventionReportId}/" +
                                  $"attachment/{attachment.AttachmentId}").ConfigureAwait(false);

                    // If the Base64 text cannot be decoded, FromBase64String throws a
                    // FormatException. The catch below turns it into a left value.
                    return await ParseResponseAsString(response, Convert.FromBase64String).ConfigureAwait(false);
                }, BuildPolicyContext(token)).ToR();
            }
            catch (Exception)
            {
                // A Base64 decode failure, a timeout and a refused connection all end up here as
                // the same left value.
                return Either.Left<byte[]>();
            }
        }

        /// <summary>
        /// Creates the attachment with the file content included. The ToJson flag is true here and
        /// false in Update.
        /// </summary>
        public async Task<bool> New(Uri serverUri, IInterventionReportAttachmentInfo attachment, byte[] fileContent)
        {
            // The route names only the report; the new attachment's id travels to the factory
            // separately with the report id.
            var route = $"command/v1/intervention/report/{attachment.InterventionReportId}/attachment";

            // Upload is the request type here, while Update and Delete use their own types; the
            // factory keeps the attachment and report ids with the request.
            var request = HttpRequestFactory.CreateInterventionReportAttachment(
                RequestTypeEnum.Upload,
                serverUri,
                route,
                attachment.ToJson(true, fileContent),
                attachment.AttachmentId,
                attachment.InterventionReportId
            );

            // Any TryExecute result other than Success becomes false, so the caller cannot tell a
            // failure from any other outcome.
            return await TryExecute(request).ConfigureAwait(false) == RequestResultEnum.Success;
        }

        /// <summary>
        /// The update sends whatever fileContent holds. When none is given, it stays null.
        /// </summary>
        public async Task<bool> Update(Uri serverUri, IInterventionReportAttachmentInfo attachment, byte[] fileContent = null)
        {
            // Unlike New, the route carries the attachment id, so it targets the existing
            // attachment.
            var route = $"command/v1/intervention/report/{attachment.InterventionReportId}/" +
                        $"attachment/{attachment.AttachmentId}";

            // Passing false to ToJson here and true in New is the only difference between the two
            // bodies apart from the request type.
            var request = HttpRequestFactory.CreateInterventionReportAttachment(
                RequestTypeEnum.Update,
                serverUri,
                route,
                attachment.ToJson(false, fileContent),
                attachment.AttachmentId,
                attachment.InterventionReportId
            );

            // As in New, only Success counts, and every other result returns false.
            return await TryExecute(request).ConfigureAwait(false) == RequestResultEnum.Success;
        }

        /// <summary>
        /// Deletes the attachment with an empty body. The last argument passed to the factory is
        /// false here, unlike in New and Update.
        /// </summary>
        public async Task<bool> Delete(Uri serverUri, IInterventionReportAttachmentInfo attachment)
        {
            // The route is the same as in Update; the request type alone tells the server to
            // delete.
            var route = $"command/v1/intervention/report/{attachment.InterventionReportId}/" +
                        $"attachment/{attachment.AttachmentId}";

            // The body is string.Empty because the route already names the attachment to remove.
            var request = HttpRequestFactory.CreateInterventionReportAttachment(
                RequestTypeEnum.Delete,
                serverUri,
                route,
                string.Empty,
                attachment.AttachmentId,
                attachment.InterventionReportId,
                false
            );

            // The call is reduced to a bool in the same way as New and Update.
            return await TryExecute(request).ConfigureAwait(false) == RequestResultEnum.Success;
        }
    }
}
