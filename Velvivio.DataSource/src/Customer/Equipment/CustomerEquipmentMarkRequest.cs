/*
 * Reads pages of equipment marks and creates new marks. Get returns an empty Left when offline.
 * Otherwise it gets a token and runs a JSON GET inside a refresh-token policy whose predicate
 * selects a Left with status 401 and whose delegate calls RefreshToken. Exceptions are turned into
 * an empty Left. New refuses a mark with no id, then sends a Create request built by
 * HttpRequestFactory through TryExecute and returns true only on Success.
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
    public class CustomerEquipmentMarkRequest : RequestBase, ICustomerEquipmentMarkRequest
    {
        public CustomerEquipmentMarkRequest(IHttpClientFactory httpClientFactory, IAuthenticationRequest authenticationRequest, IConnectivity connectivity, INetworkRequestCache networkRequestCache, IAkavacheCache akavacheCache, IExceptionChecker exceptionChecker, IUserMessageManager userMessageManager, IApplicationMessagingService applicationMessagingService) : base(httpClientFactory, authenticationRequest, connectivity, networkRequestCache, akavacheCache, exceptionChecker, userMessageManager, applicationMessagingService) { }

        /// <summary>
        /// Returns one page of marks, optionally limited by fromDate. DateTime.MinValue is the
        /// value that turns the filter off.
        /// </summary>
        public async Task<IRight<PaginateData<CustomerEquipmentMarkInfoRaw>>> Get(Uri serverUri, int page, DateTime fromDate)
        {
            if (!IsConnected)
            {
                return Either.Left<PaginateData<CustomerEquipmentMarkInfoRaw>>();
            }

            try
            {
                var token = await GetToken(serverUri);

                // The predicate is true only for a Left carrying 401, which ties RefreshToken to
                // unauthorized responses alone.
                var r = await RequestPolicy.RefreshTokenPolicy<IEither<int, PaginateData<CustomerEquipmentMarkInfoRaw>>>(
        r => r.IsLeft && r.L == 401, () => RefreshToken(serverUri)).
        ExecuteAsync(async context =>
                {
                    using (var httpClient = HttpClientFactory.Create(serverUri))
                    {
                        httpClient.Timeout = Configuration.RequestTimeout;
                        httpClient.AddAccept("application/json");
                        // The token comes from the policy context built by
                        // BuildPolicyContext(token). If the lookup fails, the header is left
                        // unset.
                        if (context.TryGetValue("token", out dynamic t))
                        {
                            httpClient.SetAuthorization("Bearer", t.ToString());
                        }

                        var parameter = string.Format("?page={0}", page);
                        // The date is formatted with the invariant culture and HH, so an afternoon
                        // time such as 18:45:00 stays 18:45:00 on any device before URL encoding.
                        if(fromDate != DateTime.MinValue)
                        {
                            parameter += "&fromDate=" + WebUtility.UrlEncode(fromDate.ToString("yyyy-MM-dd HH:mm:ss", System.Globalization.CultureInfo.InvariantCulture));
                        }
                        using (var response = await httpClient.GetAsync("query/api/v6/mobile/equipments/marks" + parameter).ConfigureAwait(false))
                        {
                            return await ParseResponse<PaginateData<CustomerEquipmentMarkInfoRaw>>(response).ConfigureAwait(false);
                        }
                    }
                }, BuildPolicyContext(token));

                return r.ToR();
            }
            catch (Exception)
            {
                return Either.Left<PaginateData<CustomerEquipmentMarkInfoRaw>>();
            }
        }

        public async Task<bool> New(Uri serverUri, ICustomerEquipmentMarkInfo mark)
        {
            // A mark with no id is not sent. The method returns false at once, because Id.Value is
            // needed below.
            if (!mark.Id.HasValue)
            {
                return false;
            }

            string path = "command/v1/client/equipment/mark";
            // Create uses a fixed v1 path with no ids in it. The mark is described by
            // mark.ToJson() plus the id passed to the factory.
            IHttpRequest request = HttpRequestFactory.CreateCustomerEquipmentMark(RequestTypeEnum.Create, serverUri, path, mark.ToJson(), mark.Id.Value, true);

            var result = await TryExecute(request).ConfigureAwait(false);

            return (result == RequestResultEnum.Success);
        }
    }
}
