/*
 * Talks to the server's intervention-attachment endpoints: it pages through attachment records,
 * downloads a single file, and sends create, patch and delete commands. The two reads run inline
 * against the query API inside a token-refresh policy and turn every failure into a Left. The
 * three writes only build a request through HttpRequestFactory, hand it to the inherited
 * TryExecute, and report success as a bool. Connectivity state, tokens, HTTP clients and response
 * parsing all come from RequestBase.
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
using Velvivio.Model.Intervention.Attachment;
using Velvivio.Model.Intervention.Raw;
using Velvivio.Resource;
using Velvivio.Toolkit;
using Velvivio.Toolkit.Http;
using Velvivio.Toolkit.Http.Factory;
using Velvivio.Toolkit.Messaging.Application;
using Velvivio.Toolkit.Network;
using Velvivio.Toolkit.UserMessage;

namespace Velvivio.DataSource.Intervention.Attachment
{
    public class InterventionAttachmentRequest : RequestBase, IInterventionAttachmentRequest
    {
        public InterventionAttachmentRequest(IHttpClientFactory httpClientFactory, IAuthenticationRequest authenticationRequest, 
            IConnectivity connectivity, INetworkRequestCache networkRequestCache, IAkavacheCache akavacheCache, 
            IExceptionChecker exceptionChecker, IUserMessageManager userMessageManager, IApplicationMessagingService applicationMessagingService) : 
            base(httpClientFactory, authenticationRequest, connectivity, networkRequestCache, akavacheCache, exceptionChecker, 
            userMessageManager, applicationMessagingService)
        {
        }

        /// <summary>
        /// Fetches one page of attachment records, optionally limited by fromDate. Any failure,
        /// including having no connection, comes back as a Left with no payload rather than as an
        /// exception.
        /// </summary>
        public async Task<IRight<PaginateData<InterventionAttachmentRaw>>> Get(Uri serverUri, int page, DateTime fromDate)
        {
            // Being offline stops the call before any token lookup or HTTP work, so no request is
            // attempted without a connection.
            if (!IsConnected) { return Either.Left<PaginateData<InterventionAttachmentRaw>>(); }

            try
            {
                // The token is fetched once up front and put into the policy context by
                // BuildPolicyContext. A different token can only come through the RefreshToken
                // callback below.
                var token = await GetToken(serverUri);

                // The policy watches for a Left whose left value equals 401 Unauthorized and then
                // calls RefreshToken for this server. Other left values pass straight through to
                // ToR, which narrows the result to the IRight the method returns.
                return (await RequestPolicy.RefreshTokenPolicy<IEither<int, PaginateData<InterventionAttachmentRaw>>>(
                    r => r.IsLeft && r.L == (int)HttpStatusCode.Unauthorized, () => RefreshToken(serverUri))
                    .ExecuteAsync(async context =>
                    {
                        // A new client is created inside the delegate and disposed at its end, so
                        // each run starts with fresh headers.
                        using var httpClient = HttpClientFactory.Create(serverUri);

                        httpClient.Timeout = Configuration.RequestTimeout;
                        httpClient.AddAccept("application/json");

                        // The bearer header is read from the execution context on each run, not
                        // from the captured token variable, so whatever the context holds under
                        // "token" at that moment is sent. Without that key, the request goes out
                        // with no Authorization header.
                        if (context.TryGetValue("token", out var t))
                        {
                            httpClient.SetAuthorization("Bearer", t.ToString());
                        }

                        var apiUrl = $"?page={page}";
                        // DateTime.MinValue means no date filter: page 3 with MinValue sends just
                        // "?page=3".
                        if (fromDate != DateTime.MinValue)
                        {
                            // The invariant culture keeps the separators fixed whatever the device
                            // locale. UrlEncode then turns the space into '+' and each colon into
                            // %3A before the value enters the query string.
                            apiUrl += $"&fromDate={WebUtility.UrlEncode(fromDate.ToString("yyyy-MM-dd HH:mm:ss", System.Globalization.CultureInfo.InvariantCulture))}";
                        }

                        using var response = await httpClient.GetAsync($"query/api/v6/mobile/interventions/attachments{apiUrl}")
                            .ConfigureAwait(false);
                        // ParseResponse yields the either the policy inspects; its left value is
                        // the int the 401 check above compares against.
                        return await ParseResponse<PaginateData<InterventionAttachmentRaw>>(response).ConfigureAwait(false);
                    }, BuildPolicyContext(token))).ToR();
            }
            catch (Exception)
            {
                // Exceptions from token retrieval, the network or parsing that reach here are
                // reported the same way as being offline.
                return Either.Left<PaginateData<InterventionAttachmentRaw>>();
            }
        }

        /// <summary>
        /// Downloads one attachment's bytes. Unlike Get, it also requires the server itself to be
        /// reachable, and it uses the separate file timeout.
        /// </summary>
        public async Task<IRight<byte[]>> DownloadAttachmentFile(Uri serverUri, IInterventionAttachmentInfo attachment)
        {
            // The reachability probe runs only when IsConnected is true, because || stops at the
            // first true operand.
            if (!IsConnected || !await Connectivity.IsRemoteReachable(serverUri))
            {
                return Either.Left<byte[]>();
            }

            try
            {
                var token = await GetToken(serverUri);

                return (await RequestPolicy.RefreshTokenPolicy<IEither<int, byte[]>>(
                    r => r.IsLeft && r.L == (int)HttpStatusCode.Unauthorized, () => RefreshToken(serverUri))
                    .ExecuteAsync(async context =>
                    {
                        using var httpClient = HttpClientFactory.Create(serverUri);

                        httpClient.Timeout = Configuration.FileRequestTimeout;
                        // The Accept list advertises images, PDF, spreadsheet, word-processing,
                        // RTF and plain-text types.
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

                        if (context.TryGetValue("token", out var t))
                        {
                            httpClient.SetAuthorization("Bearer", t.ToString());
                        }

                        // Both ids come from the attachment info. This route uses the singular
                        // "intervention" segment, unlike the plural listing route in Get.
                        using var response = await httpClient.GetAsync($"query/api/v6/mobile/intervention/{attachment.InterventionId}/attachment/{attachment.AttachmentId}")
                            .ConfigureAwait(false);
                        // The body is read as text and decoded with Convert.FromBase64String, so
                        // the server is expected to send base64. A FormatException from other text
                        // that reaches the catch below becomes a Left.
                        return await ParseResponseAsString<byte[]>(response, Convert.FromBase64String).ConfigureAwait(false);
                    }, BuildPolicyContext(token))).ToR();
            }
            catch (Exception)
            {
                return Either.Left<byte[]>();
            }
        }

        /// <summary>
        /// Creates an attachment with an Upload request whose JSON body carries the file content.
        /// The method returns true only when TryExecute reports Success, so every other result
        /// looks the same to the caller.
        /// </summary>
        public async Task<bool> New(Uri serverUri, IInterventionAttachmentInfo attachment, byte[] fileContent)
        {
            var apiUrl = $"command/v1/intervention/{attachment.InterventionId}/attachment";
            var request = HttpRequestFactory.CreateInterventionAttachment(RequestTypeEnum.Upload, serverUri, apiUrl,
                attachment.ToJson(true, fileContent), attachment.AttachmentId, attachment.InterventionId);

            var resultRequest = await TryExecute(request).ConfigureAwait(false);
            return resultRequest == RequestResultEnum.Success;
        }

        /// <summary>
        /// Patches an attachment at its own path. fileContent may be omitted; what the body holds
        /// without it is left to ToJson, called here with false where New passes true.
        /// </summary>
        public async Task<bool> Update(Uri serverUri, IInterventionAttachmentInfo attachment, byte[] fileContent = null)
        {
            var apiUrl = $"command/v1/intervention/{attachment.InterventionId}/attachment/{attachment.AttachmentId}";
            var request = HttpRequestFactory.CreateInterventionAttachment(RequestTypeEnum.Patch, serverUri, apiUrl, 
                attachment.ToJson(false, fileContent), attachment.AttachmentId, attachment.InterventionId);

            var resultRequest = await TryExecute(request).ConfigureAwait(false);
            return resultRequest == RequestResultEnum.Success;
        }

        public async Task<bool> Delete(Uri serverUri, IInterventionAttachmentInfo attachment)
        {
            var apiUrl = $"command/v1/intervention/{attachment.InterventionId}/attachment/{attachment.AttachmentId}";
            // Delete carries no body and, like the other body-less requests in these classes,
            // passes a trailing false to the factory.
            var request = HttpRequestFactory.CreateInterventionAttachment(RequestTypeEnum.Delete, serverUri, apiUrl,
                string.Empty, attachment.AttachmentId, attachment.InterventionId, false);

            var resultRequest = await TryExecute(request).ConfigureAwait(false);
            return resultRequest == RequestResultEnum.Success;
        }
    }
}
