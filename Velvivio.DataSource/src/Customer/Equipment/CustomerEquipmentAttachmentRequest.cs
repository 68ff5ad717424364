/*
 * Fetches, downloads, deletes and uploads equipment attachments against a server passed in on each
 * call. The two reads first check connectivity, then get a token with GetToken. They run the HTTP
 * call inside a refresh-token policy whose predicate picks out a Left holding 401 and whose
 * refresh delegate calls RefreshToken, and the token reaches the request through the policy
 * context. A read returns an empty Left when offline, when the server is unreachable or when an
 * exception is caught. The two writes build an IHttpRequest with HttpRequestFactory, pass it to
 * TryExecute and return true only for RequestResultEnum.Success.
 */
using Velvivio.DataSource.Cache;
using Velvivio.DataSource.Cache.Network;
using Velvivio.DataSource.Customer.Equipment;
using Velvivio.Model;
using Velvivio.Model.Customer.Equipment;
using Velvivio.Model.Customer.Raw;
using Velvivio.Model.HttpRequest.Base;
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
using System.Globalization;
using System.Threading.Tasks;
using Velvivio.DataSource.Authentication;
using Velvivio.Model.HttpRequest.Extensions;

namespace Velvivio.DataSource.Customer.Equipment
{
    public class CustomerEquipmentAttachmentRequest : RequestBase, ICustomerEquipmentAttachmentRequest
    {
        public CustomerEquipmentAttachmentRequest(IHttpClientFactory httpClientFactory, IAuthenticationRequest authenticationRequest, IConnectivity connectivity, INetworkRequestCache networkRequestCache, IAkavacheCache akavacheCache, IExceptionChecker exceptionChecker, IUserMessageManager userMessageManager, IApplicationMessagingService applicationMessagingService) : base(httpClientFactory, authenticationRequest, connectivity, networkRequestCache, akavacheCache, exceptionChecker, userMessageManager, applicationMessagingService) { }

        /// <summary>
        /// Returns one page of attachment metadata. The page number is sent unchanged: page 2 with
        /// fromDate equal to DateTime.MinValue requests equipments/attachments?page=2 with no date
        /// filter.
        /// </summary>
        public async Task<IRight<PaginateData<CustomerEquipmentAttachmentInfoRaw>>> Get(Uri serverUri, int page, DateTime fromDate)
        {
            // When offline, the method returns an empty Left before any token work or network
            // call.
            if (!IsConnected)
            {
                return Either.Left<PaginateData<CustomerEquipmentAttachmentInfoRaw>>();
            }

            try
            {
                var token = await GetToken(serverUri);

                // The predicate matches only a Left whose status is 401, so only an unauthorized
                // result is sent to the RefreshToken path. Inside the predicate, r is the result
                // of the attempt, not the outer variable.
                var r = await RequestPolicy.RefreshTokenPolicy<IEither<int, PaginateData<CustomerEquipmentAttachmentInfoRaw>>>(
        r => r.IsLeft && r.L == 401, () => RefreshToken(serverUri)).
        ExecuteAsync(async context =>
                {
                    using (var httpClient = HttpClientFactory.Create(serverUri))
                    {
                        httpClient.Timeout = Configuration.RequestTimeout;
                        httpClient.AddAccept("application/json");
                        // The bearer header comes from the policy context, not from the captured
                        // token variable. If the context has no "token" entry, no Authorization
                        // header is set.
                        if (context.TryGetValue("token", out dynamic t))
                        {
                            httpClient.SetAuthorization("Bearer", t.ToString());
                        }

                        var parameter = string.Format("?page={0}", page);
                        // DateTime.MinValue means no filter. Any other value is written in 24-hour
                        // form with the invariant culture, so the text does not depend on the
                        // device locale. URL encoding then turns the space into + and each colon
                        // into %3A, so a time of 14:05:09 is sent as 14%3A05%3A09.
                        if(fromDate != DateTime.MinValue)
                        {
                            parameter += "&fromDate=" + WebUtility.UrlEncode(fromDate.ToString("yyyy-MM-dd HH:mm:ss", CultureInfo.InvariantCulture));
                        }
                        using (var response = await httpClient.GetAsync("query/api/v6/mobile/equipments/attachments" + parameter).ConfigureAwait(false))
                        {
                            return await ParseResponse<PaginateData<CustomerEquipmentAttachmentInfoRaw>>(response).ConfigureAwait(false);
                        }
                    }
                }, BuildPolicyContext(token));

                // ToR turns the status-or-data result into the IRight the caller receives.
                return r.ToR();
            }
            catch (Exception)
            {
                return Either.Left<PaginateData<CustomerEquipmentAttachmentInfoRaw>>();
            }

        }

        /// <summary>
        /// Unlike Get, this also needs IsRemoteReachable to succeed, so nothing is downloaded when
        /// the device is connected but the server cannot be reached.
        /// </summary>
        public async Task<IRight<byte[]>> DownloadFile(Uri serverUri, ICustomerEquipmentAttachmentInfo attachment)
        {
            bool isAvailable = IsConnected;
            if (isAvailable)
            {
                isAvailable = await Connectivity.IsRemoteReachable(serverUri);
            }

            if (isAvailable)
            {
                try
                {
                    var token = await GetToken(serverUri);

                    var r = await RequestPolicy.RefreshTokenPolicy<IEither<int, byte[]>>(
            r => r.IsLeft && r.L == 401, () => RefreshToken(serverUri)).
            ExecuteAsync(async context =>
                    {
                        using (var httpClient = HttpClientFactory.Create(serverUri))
                        {
                            // File downloads use FileRequestTimeout instead of RequestTimeout, and
                            // the Accept list covers PNG, JPEG and PDF.
                            httpClient.Timeout = Configuration.FileRequestTimeout;
                            httpClient.AddAccept("image/png");
                            httpClient.AddAccept("image/jpeg");
                            httpClient.AddAccept("application/pdf");
                            if (context.TryGetValue("token", out dynamic t))
                            {
                                httpClient.SetAuthorization("Bearer", t.ToString());
                            }

                            // The version is fixed to v6, and the attachment's client, equipment
                            // and attachment ids fill the path: ids 7, 12 and 30 give
                            // query/api/v6/mobile/client/7/equipment/12/attachment/30.
                            string path = string.Format("query/api/{0}/mobile/client/{1}/equipment/{2}/attachment/{3}", "v6", attachment.ClientId, attachment.EquipmentId, attachment.Id);
                            using (var response = await httpClient.GetAsync(path).ConfigureAwait(false))
                            {
                                // The body is read as text and decoded with
                                // Convert.FromBase64String, which throws FormatException on text
                                // that is not Base64. Such an exception, if it escapes, reaches
                                // the catch below and becomes an empty Left.
                                return await ParseResponseAsString(response, Convert.FromBase64String).ConfigureAwait(false);
                            }
                        }
                    }, BuildPolicyContext(token));

                    return r.ToR();
                }
                catch (Exception)
                {
                    return Either.Left<byte[]>();
                }
            }

            return Either.Left<byte[]>();
        }

        /// <summary>
        /// Sends a delete with an empty body to the v1 command path. Connectivity and error
        /// handling are left to TryExecute, and only Success maps to true.
        /// </summary>
        public async Task<bool> Delete(Uri serverUri, ICustomerEquipmentAttachmentInfo attachment)
        {
            string path = string.Format("command/{0}/client/{1}/equipment/{2}/attachment/{3}", "v1", attachment.ClientId, attachment.EquipmentId, attachment.Id);
            IHttpRequest request = HttpRequestFactory.CreateCustomerEquipmentAttachment(RequestTypeEnum.Delete, serverUri, path, string.Empty, attachment.Id, attachment.EquipmentId, attachment.ClientId, false);

            var result = await TryExecute(request).ConfigureAwait(false);

            return (result == RequestResultEnum.Success);
        }

        /// <summary>
        /// Uploads with a Put whose body is attachment.ToJson(fileContent). The path stops at the
        /// equipment's attachment segment, so the attachment id goes only to the factory. Unlike
        /// Delete, the last factory argument here is true.
        /// </summary>
        public async Task<bool> New(Uri serverUri, ICustomerEquipmentAttachmentInfo attachment, byte[] fileContent)
        {
            string path = string.Format("command/{0}/client/{1}/equipment/{2}/attachment", "v1", attachment.ClientId, attachment.EquipmentId);
            IHttpRequest request = HttpRequestFactory.CreateCustomerEquipmentAttachment(RequestTypeEnum.Put, serverUri, path, attachment.ToJson(fileContent), attachment.Id, attachment.EquipmentId, attachment.ClientId, true);

            var result = await TryExecute(request).ConfigureAwait(false);

            return (result == RequestResultEnum.Success);
        }
    }
}
