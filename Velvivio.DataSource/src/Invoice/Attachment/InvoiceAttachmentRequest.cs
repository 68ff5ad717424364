/*
 * Sends the invoice-attachment calls to the server. The three reads each issue a GET with a bearer
 * token, and they retry once through a token refresh when the answer is 401. They return Left when
 * the device is offline or when anything throws, so callers never see an exception. The three
 * commands build a request with HttpRequestFactory and pass it to the base TryExecute, and only
 * RequestResultEnum.Success becomes true. Each read attempt builds and disposes its own
 * HttpClient, and the token reaches that client through the policy context.
 */
namespace Velvivio.DataSource.Invoice.Attachment
{
    using Velvivio.DataSource.Authentication;
    using Velvivio.DataSource.Cache;
    using Velvivio.DataSource.Cache.Network;
    using Velvivio.Model;
    using Velvivio.Model.HttpRequest.Base;
    using Velvivio.Model.Invoice.Attachment;
    using Velvivio.Model.Invoice.Attachment.Json;
    using Velvivio.Resource;
    using Velvivio.Toolkit;
    using Velvivio.Toolkit.Http;
    using System;
    using System.Net;
    using System.Threading.Tasks;
    using Velvivio.Toolkit.Http.Factory;
    using Velvivio.Toolkit.Messaging.Application;
    using Velvivio.Toolkit.Network;
    using Velvivio.Toolkit.UserMessage;

    /// <summary>
    /// Server calls for invoice attachments. Reads return Left on failure, and commands return true
    /// only when the result is Success.
    /// </summary>
    public class InvoiceAttachmentRequest : RequestBase, IInvoiceAttachmentRequest
    {
        public InvoiceAttachmentRequest(IHttpClientFactory httpClientFactory, IAuthenticationRequest authenticationRequest, IConnectivity connectivity, INetworkRequestCache networkRequestCache, IAkavacheCache akavacheCache, IExceptionChecker exceptionChecker, IUserMessageManager userMessageManager, IApplicationMessagingService applicationMessagingService)
            : base(httpClientFactory, authenticationRequest, connectivity, networkRequestCache, akavacheCache, exceptionChecker, userMessageManager, applicationMessagingService)
        {
        }
        
        /// <summary>
        /// Pages through the attachments of all invoices. A fromDate of DateTime.MinValue means no
        /// date filter.
        /// </summary>
        public async Task<IRight<PaginateData<InvoiceAttachmentJson>>> Get(Uri serverUri, int page, DateTime fromDate)
        {
            // An offline device gets Left at once, without a token lookup or a network call.
            if (!IsConnected)
            {
                return Either.Left<PaginateData<InvoiceAttachmentJson>>();
            }

            // Token lookup, refresh, timeout and parse failures are all caught below and become
            // Left.
            try
            {
                var token = await GetToken(serverUri);
                // Only a Left carrying 401 causes a refresh and a second run. Any other Left
                // status, or a Right, is returned as it is.
                return await RequestPolicy.RefreshTokenPolicy<IEither<int, PaginateData<InvoiceAttachmentJson>>>(r => r.IsLeft && r.L == 401, () => RefreshToken(serverUri))
                    .ExecuteAsync(async (context) =>
                    {
                        // The client is disposed when the delegate finishes, so each policy
                        // attempt starts with fresh headers.
                        using var httpClient = HttpClientFactory.Create(serverUri);
                        httpClient.Timeout = Configuration.RequestTimeout;

                        httpClient.AddAccept("application/json");
                        // If the context holds no token, the request goes out with no
                        // Authorization header.
                        if (context.TryGetValue("token", out var token))
                        {
                            httpClient.SetAuthorization("Bearer", token.ToString());
                        }

                        // page is sent unchanged. Zero or negative values are not checked here.
                        string queryString = $"?page={page}";
                        if (fromDate != DateTime.MinValue)
                        {
                            // Same local, zone-less format as the invoice list, URL-encoded for
                            // the space and colons.
                            queryString = $"{queryString}&fromDate={WebUtility.UrlEncode(fromDate.ToString("yyyy-MM-dd HH:mm:ss", System.Globalization.CultureInfo.InvariantCulture))}";
                        }

                        // The response stays in scope until ParseResponse has finished, and it is
                        // disposed after that.
                        using var response = await httpClient.GetAsync($"query/api/v6/mobile/invoices/attachments{queryString}").ConfigureAwait(false);
                        // ParseResponse yields an Either whose Left is an int status code. That
                        // code is what the 401 predicate above tests.
                        return await ParseResponse<PaginateData<InvoiceAttachmentJson>>(response).ConfigureAwait(false);
                    }, BuildPolicyContext(token))
                    .ToR();
            }
            catch (Exception)
            {
                // Returns a bare Left, so the HTTP status code is not passed to the caller.
                return Either.Left<PaginateData<InvoiceAttachmentJson>>();
            }
        }
        
        /// <summary>
        /// Gets the attachments of a single invoice.
        /// </summary>
        public async Task<IRight<InvoiceAttachmentsJson>> Get(Uri serverUri, Guid invoiceId)
        {
            // Follows the same offline, token and refresh flow as the paged read, but sends no
            // query string.
            if (!IsConnected)
            {
                return Either.Left<InvoiceAttachmentsJson>();
            }

            try
            {
                var token = await GetToken(serverUri);
                return await RequestPolicy.RefreshTokenPolicy<IEither<int, InvoiceAttachmentsJson>>(r => r.IsLeft && r.L == 401, () => RefreshToken(serverUri))
                    .ExecuteAsync(async (context) =>
                    {
                        using var httpClient = HttpClientFactory.Create(serverUri);
                        httpClient.Timeout = Configuration.RequestTimeout;

                        httpClient.AddAccept("application/json");
                        if (context.TryGetValue("token", out var token))
                        {
                            httpClient.SetAuthorization("Bearer", token.ToString());
                        }

                        // Returns one invoice's attachments in a single response, without pages.
                        using var response = await httpClient.GetAsync($"query/api/v6/mobile/invoice/{invoiceId}/attachments").ConfigureAwait(false);
                        return await ParseResponse<InvoiceAttachmentsJson>(response).ConfigureAwait(false);
                    }, BuildPolicyContext(token))
                    .ToR();
            }
            catch (Exception)
            {
                return Either.Left<InvoiceAttachmentsJson>();
            }
        }
        
        /// <summary>
        /// Checks that the server is reachable before the file download and uses the longer file
        /// timeout.
        /// </summary>
        public async Task<IRight<byte[]>> DownloadAttachmentFile(Uri serverUri, IInvoiceAttachmentInfo attachment)
        {
            // Because || short-circuits, the reachability probe runs only when IsConnected is
            // true. Either failure gives Left before any token is fetched.
            if (!IsConnected || !await Connectivity.IsRemoteReachable(serverUri))
            {
                return Either.Left<byte[]>();
            }

            try
            {
                var token = await GetToken(serverUri);
                return await RequestPolicy.RefreshTokenPolicy<IEither<int, byte[]>>(r => r.IsLeft && r.L == 401, () => RefreshToken(serverUri))
                    .ExecuteAsync(async (context) =>
                    {
                        using var httpClient = HttpClientFactory.Create(serverUri);
                        // Uses the file timeout, not the JSON timeout, because the Base64 body can
                        // be large.
                        httpClient.Timeout = Configuration.FileRequestTimeout;

                        // Every file type that an attachment can hold is listed. The body is still
                        // read as text and then decoded.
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
                        httpClient.AddAccept("text/plain");
                        if (context.TryGetValue("token", out var token))
                        {
                            httpClient.SetAuthorization("Bearer", token.ToString());
                        }

                        // Both ids come from the attachment, so it needs a set InvoiceId and
                        // AttachmentId.
                        using var response = await httpClient.GetAsync($"query/api/v6/mobile/invoice/{attachment.InvoiceId}/attachment/{attachment.AttachmentId}").ConfigureAwait(false);
                        // The server returns the file content as a Base64 string. A malformed body
                        // makes FromBase64String throw, and the catch below turns that into Left.
                        return await ParseResponseAsString(response, Convert.FromBase64String).ConfigureAwait(false);
                    }, BuildPolicyContext(token))
                    .ToR();
            }
            catch (Exception)
            {
                // A 401 left after the retry, a timeout and a Base64 decode failure all end up
                // here or as Left.
                return Either.Left<byte[]>();
            }
        }

        /// <summary>
        /// The file bytes go inside the JSON body. The first ToJson argument is true for a new
        /// attachment.
        /// </summary>
        public async Task<bool> New(Uri serverUri, IInvoiceAttachmentInfo attachment, byte[] fileContent)
        {
            // Only the invoice id goes into this path. The new attachment's id goes to the factory
            // as a separate argument.
            var uri = string.Format("command/v1/invoice/{0}/attachment", attachment.InvoiceId);
            // Upload is used instead of Create. ToJson(true, ...) marks the body as a new
            // attachment and puts fileContent inside it.
            var request = HttpRequestFactory.CreateInvoiceAttachment(RequestTypeEnum.Upload, serverUri, uri, attachment.ToJson(true, fileContent), attachment.AttachmentId, attachment.InvoiceId, true);

            var requestResult = await TryExecute(request).ConfigureAwait(false);
            // Every result other than Success, whatever its kind, comes back as false.
            return requestResult == RequestResultEnum.Success;
        }

        /// <summary>
        /// fileContent may be null, for example when only the attachment details change.
        /// </summary>
        public async Task<bool> Update(Uri serverUri, IInvoiceAttachmentInfo attachment, byte[] fileContent = null)
        {
            // The path names the existing attachment, so AttachmentId must match one already on
            // the server.
            var uri = string.Format("command/v1/invoice/{0}/attachment/{1}", attachment.InvoiceId, attachment.AttachmentId);
            // With a null fileContent, ToJson(false, null) builds the body without new file bytes.
            // What the server keeps then depends on how ToJson writes it.
            var request = HttpRequestFactory.CreateInvoiceAttachment(RequestTypeEnum.Update, serverUri, uri, attachment.ToJson(false, fileContent), attachment.AttachmentId, attachment.InvoiceId, true);

            var requestResult = await TryExecute(request).ConfigureAwait(false);
            return requestResult == RequestResultEnum.Success;
        }

        /// <summary>
        /// Removes one attachment from an invoice. It returns true only when TryExecute reports
        /// Success.
        /// </summary>
        public async Task<bool> Delete(Uri serverUri, IInvoiceAttachmentInfo attachment)
        {
            var uri = string.Format("command/v1/invoice/{0}/attachment/{1}", attachment.InvoiceId, attachment.AttachmentId);
            // Delete sends an empty body and passes false as the last flag, unlike New and Update.
            var request = HttpRequestFactory.CreateInvoiceAttachment(RequestTypeEnum.Delete, serverUri, uri, string.Empty, attachment.AttachmentId, attachment.InvoiceId, false);

            // Delete has no file timeout or reachability check, because all network handling stays
            // inside TryExecute.
            var requestResult = await TryExecute(request).ConfigureAwait(false);
            return requestResult == RequestResultEnum.Success;
        }
    }
}
