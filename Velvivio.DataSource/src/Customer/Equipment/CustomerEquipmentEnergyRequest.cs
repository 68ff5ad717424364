/*
 * Fetches one page of equipment energy types from the server's v6 query API as PaginateData of raw
 * entries. Get checks connectivity and gets a token through GetToken. It then runs the HTTP call
 * inside RefreshTokenPolicy, which calls RefreshToken and retries when the parsed result is Left
 * 401. The token reaches the request delegate through the policy context that BuildPolicyContext
 * builds, and the Either result is reduced to IRight before it is returned.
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
using Velvivio.Model.HttpRequest.Extensions;

namespace Velvivio.DataSource.Customer.Equipment
{
    /// <summary>
    /// Reads paged equipment energy types; this class has no create operation.
    /// </summary>
    public class CustomerEquipmentEnergyRequest : RequestBase, ICustomerEquipmentEnergyRequest
    {
        public CustomerEquipmentEnergyRequest(IHttpClientFactory httpClientFactory, IAuthenticationRequest authenticationRequest, IConnectivity connectivity, INetworkRequestCache networkRequestCache, IAkavacheCache akavacheCache, IExceptionChecker exceptionChecker, IUserMessageManager userMessageManager, IApplicationMessagingService applicationMessagingService) : base(httpClientFactory, authenticationRequest, connectivity, networkRequestCache, akavacheCache, exceptionChecker, userMessageManager, applicationMessagingService) { }

        /// <summary>
        /// Left when offline or on any exception. A 401 triggers a token refresh and a retry with
        /// the refreshed token taken from the policy context.
        /// </summary>
        public async Task<IRight<PaginateData<CustomerEquipmentEnergyInfoRaw>>> Get(Uri serverUri, int page, DateTime fromDate)
        {
            // This check comes before any token work, so a call made while offline sends no
            // authentication request.
            if (!IsConnected)
            {
                return Either.Left<PaginateData<CustomerEquipmentEnergyInfoRaw>>();
            }

            try
            {
                // The token is fetched once, outside the policy, and handed to the delegate in the
                // context under the "token" key.
                var token = await GetToken(serverUri);

                var r = await RequestPolicy.RefreshTokenPolicy<IEither<int, PaginateData<CustomerEquipmentEnergyInfoRaw>>>(
        r => r.IsLeft && r.L == 401, () => RefreshToken(serverUri)).
        ExecuteAsync(async context =>
                {
                    // A fresh client is created and disposed on each attempt, so a retry after a
                    // refresh sets the timeout, Accept and Authorization headers again from
                    // scratch.
                    using (var httpClient = HttpClientFactory.Create(serverUri))
                    {
                        httpClient.Timeout = Configuration.RequestTimeout;
                        httpClient.AddAccept("application/json");
                        if (context.TryGetValue("token", out dynamic t))
                        {
                            httpClient.SetAuthorization("Bearer", t.ToString());
                        }

                        // Example: page 2 with no date filter gives the query "?page=2".
                        var parameter = string.Format("?page={0}", page);
                        // Passing DateTime.MinValue asks for all energy types instead of only
                        // those since a date.
                        if(fromDate != DateTime.MinValue)
                        {
                            // Invariant culture keeps the date digits and separators fixed
                            // whatever the device locale; URL encoding turns the space into "+"
                            // and percent-encodes the colons.
                            parameter += "&fromDate=" + WebUtility.UrlEncode(fromDate.ToString("yyyy-MM-dd HH:mm:ss", System.Globalization.CultureInfo.InvariantCulture));
                        }
                        using (var response = await httpClient.GetAsync("query/api/v6/mobile/equipments/energies" + parameter).ConfigureAwait(false))
                        {
                            // On failure the Left holds an int that the policy predicate compares
                            // with 401 to decide whether to refresh and retry.
                            return await ParseResponse<PaginateData<CustomerEquipmentEnergyInfoRaw>>(response).ConfigureAwait(false);
                        }
                    }
                }, BuildPolicyContext(token));

                // Discards the status code carried in Left, so callers cannot tell an auth failure
                // from other server errors.
                return r.ToR();
            }
            catch (Exception)
            {
                // Any exception from GetToken, RefreshToken, the HTTP call or parsing ends here as
                // a plain Left, with no detail for the caller.
                return Either.Left<PaginateData<CustomerEquipmentEnergyInfoRaw>>();
            }
        }
    }
}
