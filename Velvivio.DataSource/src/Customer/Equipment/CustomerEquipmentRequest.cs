/*
 * Reads paged lists of customer equipment from the server and sends create, update and delete
 * commands for single equipment records. The read path works like the catalog requests: a
 * connectivity check, a token, a refresh-on-401 policy around a new HTTP client, and an empty Left
 * on any exception inside the try. The write paths describe the command with
 * HttpRequestFactory.CreateCustomerEquipment and pass it to TryExecute. These methods do no
 * connectivity or token handling of their own. Their paths sit under command/V1 and include the
 * equipment's client id.
 */
using Velvivio.DataSource.Authentication;
using Velvivio.DataSource.Cache;
using Velvivio.DataSource.Cache.Network;
using Velvivio.Model.Customer.Equipment;
using Velvivio.Model.Customer.Raw;
using Velvivio.Model.HttpRequest.Base;
using Velvivio.Toolkit;
using Velvivio.Resource;
using Velvivio.Toolkit.Messaging.Application;
using Velvivio.Toolkit.Http;
using Velvivio.Toolkit.Http.Factory;
using System;
using System.Net;
using System.Threading.Tasks;
using Velvivio.Model;
using Velvivio.Toolkit.Network;
using Velvivio.Toolkit.UserMessage;

namespace Velvivio.DataSource.Customer.Equipment
{
    public class CustomerEquipmentRequest : RequestBase, ICustomerEquipmentRequest
    {
        public CustomerEquipmentRequest(IHttpClientFactory httpClientFactory, IAuthenticationRequest authenticationRequest,
            IConnectivity connectivity, INetworkRequestCache networkRequestCache, IAkavacheCache akavacheCache, IExceptionChecker exceptionChecker, IUserMessageManager userMessageManager, IApplicationMessagingService applicationMessagingService) : base(httpClientFactory, authenticationRequest, connectivity, networkRequestCache, akavacheCache, exceptionChecker,userMessageManager, applicationMessagingService)
        {
        }

        /// <summary>
        /// Uses the same paging rules as the other list requests: a fromDate of DateTime.MinValue
        /// sends only the page number.
        /// </summary>
        public async Task<IRight<PaginateData<CustomerEquipmentInfoRaw>>> Get(Uri serverUri, int page, DateTime fromDate)
        {
            if (!IsConnected) return Either.Left<PaginateData<CustomerEquipmentInfoRaw>>();

            try
            {
                var token = await GetToken(serverUri);
                return await RequestPolicy
                    .RefreshTokenPolicy<IEither<int, PaginateData<CustomerEquipmentInfoRaw>>>(r => r.IsLeft && r.L == (int) HttpStatusCode.Unauthorized, () => RefreshToken(serverUri))
                    .ExecuteAsync(async context =>
                    {
                        using var httpClient = HttpClientFactory.Create(serverUri);
                        httpClient.Timeout = Configuration.RequestTimeout;
                        httpClient.AddAccept("application/json");
                        if (context.TryGetValue("token", out var tk)) httpClient.SetAuthorization("Bearer", tk.ToString());
                        var query = $"?page={page}";
                        if (fromDate != DateTime.MinValue) query += "&fromDate=" + WebUtility.UrlEncode(fromDate.ToString("yyyy-MM-dd HH:mm:ss", System.Globalization.CultureInfo.InvariantCulture));
                        // The list path carries no client id, unlike the command paths below.
                        using var response = await httpClient.GetAsync($"query/api/v6/mobile/equipments{query}").ConfigureAwait(false);
                        return await ParseResponse<PaginateData<CustomerEquipmentInfoRaw>>(response).ConfigureAwait(false);
                    }, BuildPolicyContext(token)).ToR();
            }
            catch (Exception)
            {
                return Either.Left<PaginateData<CustomerEquipmentInfoRaw>>();
            }
        }

        /// <summary>
        /// Creates an equipment record under its client. The path has no equipment id, which goes
        /// to the factory instead, along with the client, mark, type and category ids.
        /// </summary>
        public async Task<bool> New(Uri serverUri, ICustomerEquipmentInfo info)
        {
            var path = $"command/{IRequestVersion.V1}/client/{info.ClientId}/equipment";

            // Create serialises the info with ToJson(true), while Update uses ToJson(false).
            var request = HttpRequestFactory.CreateCustomerEquipment(RequestTypeEnum.Create, serverUri, path, info.ToJson(true), info.Id,
                info.ClientId, info.MarkId, info.TypeId, info.CategoryId, true);

            // Any result other than RequestResultEnum.Success becomes false, so callers cannot
            // tell one kind of failure from another.
            return await TryExecute(request).ConfigureAwait(false) == RequestResultEnum.Success;
        }

        public async Task<bool> Update(Uri serverUri, ICustomerEquipmentInfo info)
        {
            // Update targets one record by client id and equipment id.
            var path = $"command/{IRequestVersion.V1}/client/{info.ClientId}/equipment/{info.Id}";

            var request = HttpRequestFactory.CreateCustomerEquipment(RequestTypeEnum.Update, serverUri, path, info.ToJson(false), info.Id,
                info.ClientId, info.MarkId, info.TypeId, info.CategoryId, true);

            return await TryExecute(request).ConfigureAwait(false) == RequestResultEnum.Success;
        }

        /// <summary>
        /// Unlike New and Update, Delete returns the RequestResultEnum itself, so callers can see
        /// outcomes other than success.
        /// </summary>
        public async Task<RequestResultEnum> Delete(Uri serverUri, ICustomerEquipmentInfo info)
        {
            var path = $"command/{IRequestVersion.V1}/client/{info.ClientId}/equipment/{info.Id}";

            // No body is sent. The last factory argument is false here, while Create and Update
            // pass true.
            var request = HttpRequestFactory.CreateCustomerEquipment(RequestTypeEnum.Delete, serverUri, path, string.Empty,
                info.Id, info.ClientId, info.MarkId, info.TypeId, info.CategoryId, false);

            return await TryExecute(request).ConfigureAwait(false);
        }
    }
}
