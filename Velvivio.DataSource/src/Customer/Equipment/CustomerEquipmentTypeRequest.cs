/*
 * Reads paged lists of customer equipment types and creates new types on the server. Get uses the
 * shared sequence of connectivity check, token, refresh-on-401 policy and JSON parsing into
 * PaginateData. It returns an empty Left when offline or when an exception occurs inside the try.
 * New builds a create command with HttpRequestFactory.CreateCustomerEquipmentType, runs it through
 * TryExecute and reports success as a boolean.
 */
using Velvivio.Resource;
using Velvivio.DataSource.Authentication;
using Velvivio.DataSource.Cache;
using Velvivio.DataSource.Cache.Network;
using Velvivio.Model.Customer.Equipment;
using Velvivio.Model.Customer.Raw;
using Velvivio.Model.HttpRequest.Base;
using Velvivio.Toolkit;
using Velvivio.Toolkit.Http;
using Velvivio.Toolkit.Http.Factory;
using Velvivio.Toolkit.Messaging.Application;
using System;
using System.Net;
using System.Threading.Tasks;
using Velvivio.Model;
using Velvivio.Toolkit.Network;
using Velvivio.Toolkit.UserMessage;

namespace Velvivio.DataSource.Customer.Equipment
{
    public class CustomerEquipmentTypeRequest : RequestBase, ICustomerEquipmentTypeRequest
    {
        public CustomerEquipmentTypeRequest(IHttpClientFactory httpClientFactory, IAuthenticationRequest authenticationRequest,
            IConnectivity connectivity, INetworkRequestCache networkRequestCache, IAkavacheCache akavacheCache, IExceptionChecker exceptionChecker, IUserMessageManager userMessageManager, IApplicationMessagingService applicationMessagingService) : base(httpClientFactory, authenticationRequest, connectivity, networkRequestCache, akavacheCache, exceptionChecker,userMessageManager, applicationMessagingService)
        {
        }

        /// <summary>
        /// A fromDate of DateTime.MinValue leaves out the date filter, so only "?page=N" is sent.
        /// </summary>
        public async Task<IRight<PaginateData<CustomerEquipmentTypeInfoRaw>>> Get(Uri serverUri, int page, DateTime fromDate)
        {
            if (!IsConnected) return Either.Left<PaginateData<CustomerEquipmentTypeInfoRaw>>();

            try
            {
                var token = await GetToken(serverUri);
                // Only a Left that holds 401 Unauthorized is passed to RefreshToken. Other
                // outcomes are not matched by the predicate.
                return await RequestPolicy
                    .RefreshTokenPolicy<IEither<int, PaginateData<CustomerEquipmentTypeInfoRaw>>>(r => r.IsLeft && r.L == (int) HttpStatusCode.Unauthorized, () => RefreshToken(serverUri))
                    .ExecuteAsync(async context =>
                    {
                        using var httpClient = HttpClientFactory.Create(serverUri);
                        httpClient.Timeout = Configuration.RequestTimeout;
                        httpClient.AddAccept("application/json");
                        if (context.TryGetValue("token", out var tk)) httpClient.SetAuthorization("Bearer", tk.ToString());
                        var query = $"?page={page}";
                        if (fromDate != DateTime.MinValue) query += "&fromDate=" + WebUtility.UrlEncode(fromDate.ToString("yyyy-MM-dd HH:mm:ss", System.Globalization.CultureInfo.InvariantCulture));
                        // Types are listed from their own v6 path under equipments.
                        using var response = await httpClient.GetAsync($"query/api/v6/mobile/equipments/types{query}").ConfigureAwait(false);
                        return await ParseResponse<PaginateData<CustomerEquipmentTypeInfoRaw>>(response).ConfigureAwait(false);
                    }, BuildPolicyContext(token)).ToR();
            }
            catch (Exception)
            {
                return Either.Left<PaginateData<CustomerEquipmentTypeInfoRaw>>();
            }
        }

        /// <summary>
        /// New does no connectivity or token handling of its own and leaves the send to TryExecute.
        /// </summary>
        public async Task<bool> New(Uri serverUri, ICustomerEquipmentTypeInfo type)
        {
            // The values of Id and MarkId are passed to the factory, so both must be set. If
            // either is null, the method returns false without building or sending a request, the
            // same answer as a failed send.
            if (!(type.Id.HasValue && type.MarkId.HasValue)) return false;

            // The path names no client and no type id. The type is identified only by the ids
            // given to the factory and by the JSON body.
            var path = $"command/{IRequestVersion.V1}/client/equipment/type";

            var request = HttpRequestFactory.CreateCustomerEquipmentType(RequestTypeEnum.Create, serverUri, path, type.ToJson(),
                type.Id.Value, type.MarkId.Value, true);

            // Only RequestResultEnum.Success maps to true.
            return await TryExecute(request).ConfigureAwait(false) == RequestResultEnum.Success;
        }
    }
}
