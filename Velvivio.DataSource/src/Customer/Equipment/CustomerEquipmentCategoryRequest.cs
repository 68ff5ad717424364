/*
 * Reads pages of equipment categories and creates new ones. Get checks connectivity, gets a token
 * and runs the GET inside a refresh-token policy aimed at results that carry 401. The token is
 * passed to the request through the policy context, and being offline or any caught exception
 * gives an empty Left. New needs a category id. It builds a Create request with HttpRequestFactory
 * and reports whether TryExecute returned Success.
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
using System.Threading.Tasks;
using Velvivio.DataSource.Authentication;
using Velvivio.Toolkit.Extensions;
using Velvivio.Model.HttpRequest.Extensions;

namespace Velvivio.DataSource.Customer.Equipment
{
    public class CustomerEquipmentCategoryRequest : RequestBase, ICustomerEquipmentCategoryRequest
    {
        public CustomerEquipmentCategoryRequest(IHttpClientFactory httpClientFactory, IAuthenticationRequest authenticationRequest, IConnectivity connectivity, INetworkRequestCache networkRequestCache, IAkavacheCache akavacheCache, IExceptionChecker exceptionChecker, IUserMessageManager userMessageManager, IApplicationMessagingService applicationMessagingService) : base(httpClientFactory, authenticationRequest, connectivity, networkRequestCache, akavacheCache, exceptionChecker, userMessageManager, applicationMessagingService) { }

        /// <summary>
        /// Each call returns one page, and a fromDate equal to DateTime.MinValue means no date
        /// filter.
        /// </summary>
        public async Task<IRight<PaginateData<CustomerEquipmentCategoryInfoRaw>>> Get(Uri serverUri, int page, DateTime fromDate)
        {
            if (!IsConnected)
            {
                return Either.Left<PaginateData<CustomerEquipmentCategoryInfoRaw>>();
            }

            try
            {
                var token = await GetToken(serverUri);

                // Only a Left holding 401 matches the predicate tied to RefreshToken, so no other
                // status is routed to the refresh delegate.
                var r = await RequestPolicy.RefreshTokenPolicy<IEither<int, PaginateData<CustomerEquipmentCategoryInfoRaw>>>(
        r => r.IsLeft && r.L == 401, () => RefreshToken(serverUri)).
        ExecuteAsync(async context =>
                {
                    using (var httpClient = HttpClientFactory.Create(serverUri))
                    {
                        httpClient.Timeout = Configuration.RequestTimeout;
                        httpClient.AddAccept("application/json");
                        // If the context has no "token" entry, the request goes out without an
                        // Authorization header.
                        if (context.TryGetValue("token", out dynamic t))
                        {
                            httpClient.SetAuthorization("Bearer", t.ToString());
                        }

                        var parameter = string.Format("?page={0}", page);
                        // For example, page 1 with a filter time of 09:30:00 gives
                        // ?page=1&fromDate= followed by the invariant-culture date, with + for the
                        // space and %3A for each colon.
                        if(fromDate != DateTime.MinValue)
                        {
                            parameter += "&fromDate=" + WebUtility.UrlEncode(fromDate.ToString("yyyy-MM-dd HH:mm:ss", System.Globalization.CultureInfo.InvariantCulture));
                        }
                        using (var response = await httpClient.GetAsync("query/api/v6/mobile/equipments/categories" + parameter).ConfigureAwait(false))
                        {
                            return await ParseResponse<PaginateData<CustomerEquipmentCategoryInfoRaw>>(response).ConfigureAwait(false);
                        }
                    }
                }, BuildPolicyContext(token));

                return r.ToR();
            }
            catch (Exception)
            {
                return Either.Left<PaginateData<CustomerEquipmentCategoryInfoRaw>>();
            }
        }

        public async Task<bool> New(Uri serverUri, ICustomerEquipmentCategoryInfo category)
        {
            // A category without an id is rejected locally with false and nothing is sent, because
            // the factory call below needs Id.Value.
            if (!category.Id.HasValue)
            {
                return false;
            }

            string path = "command/v1/client/equipment/category";
            // The path carries no client or equipment id, so the category is identified only by
            // its JSON body and the id passed to the factory.
            IHttpRequest request = HttpRequestFactory.CreateCustomerEquipmentCategory(RequestTypeEnum.Create, serverUri, path, category.ToJson(), category.Id.Value, true);

            var result = await TryExecute(request).ConfigureAwait(false);

            return (result == RequestResultEnum.Success);
        }
    }
}
