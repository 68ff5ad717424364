/*
 * Reads customers from the mobile query API and sends customer changes as command requests. Both
 * Get methods follow one flow: Left when offline, a token from GetToken, the GET run inside
 * RequestPolicy.RefreshTokenPolicy with the token carried in the policy context, then ToR to turn
 * the int-or-data result into IRight. New, Update and UpdateInterventionPlaceLocation instead
 * build a request with HttpRequestFactory.CreateCustomer and pass it to TryExecute. GetUrl picks
 * the command path from the customer type, and New and Update must screen out Unknown before
 * calling it.
 */
using Velvivio.DataSource.Authentication;
using Velvivio.DataSource.Cache;
using Velvivio.DataSource.Cache.Network;
using Velvivio.Model;
using Velvivio.Model.Customer;
using Velvivio.Model.Customer.Json;
using Velvivio.Model.Customer.Type;
using Velvivio.Model;
using Velvivio.Model.HttpRequest.Base;
using Velvivio.Model.Json;
using Velvivio.Resource;
using Velvivio.Toolkit;
using Velvivio.Toolkit.Http;
using Velvivio.Toolkit.Http.Factory;
using Velvivio.Toolkit.Messaging.Application;
using Velvivio.Toolkit.Network;
using Velvivio.Toolkit.UserMessage;
using Newtonsoft.Json;
using Polly;
using System;
using System.Net;
using System.Threading.Tasks;
using HttpRequestFactory = Velvivio.Model.HttpRequest.Base.HttpRequestFactory;

namespace Velvivio.DataSource.Customer
{
    public class CustomerRequest : RequestBase, ICustomerRequest
    {
        public CustomerRequest(
            IHttpClientFactory httpClientFactory,
            IAuthenticationRequest authenticationRequest,
            IConnectivity connectivity,
            INetworkRequestCache networkRequestCache,
            IAkavacheCache akavacheCache,
            IExceptionChecker exceptionChecker,
            IUserMessageManager userMessageManager,
            IApplicationMessagingService applicationMessagingService
            )
            : base(
                httpClientFactory,
                authenticationRequest,
                connectivity,
                networkRequestCache,
                akavacheCache,
                exceptionChecker,
                userMessageManager,
                applicationMessagingService)
        {
        }

        public async Task<IRight<CustomerInfoJson>> Get(Uri serverUri, Guid customerId)
        {
            // Offline returns an empty Left without fetching a token or touching the network.
            if (!IsConnected)
            {
                return Either.Left<CustomerInfoJson>();
            }

            try
            {
                var token = await GetToken(serverUri);

                // Only a Left carrying 401 matches the predicate; the delegate handed to the
                // policy calls RefreshToken for this server.
                return await RequestPolicy.RefreshTokenPolicy<IEither<int, CustomerInfoJson>>(
                    r => r.IsLeft && r.L == 401,
                    () => RefreshToken(serverUri))
                    .ExecuteAsync(async context =>
                    {
                        using (var httpClient = HttpClientFactory.Create(serverUri))
                        {
                            httpClient.Timeout = Configuration.RequestTimeout;
                            httpClient.AddAccept("application/json");

                            // The bearer value comes from the policy context key "token". Without
                            // that key the request is sent with no Authorization header.
                            if (context.TryGetValue("token", out var t))
                            {
                                httpClient.SetAuthorization("Bearer", t.ToString());
                            }

                            // The Guid is written in its default hyphenated form as the last path
                            // segment of the singular "client" path.
                            using (var response = await httpClient.GetAsync($"query/api/v6/mobile/client/{customerId.ToString()}").ConfigureAwait(false))
                            {
                                return await ParseResponse<CustomerInfoJson>(response).ConfigureAwait(false);
                            }
                        }
                    },
                    BuildPolicyContext(token)).ToR();
            }
            catch (Exception e)
            {
                // Every exception, including one thrown by GetToken, yields the same empty Left as
                // being offline, so the caller sees no cause.
                return Either.Left<CustomerInfoJson>();
            }
        }

        /// <summary>
        /// Pages through the customer list on the plural "clients" path, using the same token and
        /// policy flow as the single-customer Get.
        /// </summary>
        public async Task<IRight<PaginateData<CustomerInfoJson>>> Get(Uri serverUri, int page, DateTime fromDate)
        {
            if (!IsConnected)
            {
                return Either.Left<PaginateData<CustomerInfoJson>>();
            }

            try
            {
                var token = await GetToken(serverUri);

                return await RequestPolicy.RefreshTokenPolicy<IEither<int, PaginateData<CustomerInfoJson>>>(
                    r => r.IsLeft && r.L == 401,
                    () => RefreshToken(serverUri))
                    .ExecuteAsync(async context =>
                    {
                        using (var httpClient = HttpClientFactory.Create(serverUri))
                        {
                            httpClient.Timeout = Configuration.RequestTimeout;
                            httpClient.AddAccept("application/json");

                            if (context.TryGetValue("token", out var t))
                            {
                                httpClient.SetAuthorization("Bearer", t.ToString());
                            }

                            var query = $"?page={page}";
                            // The page is always sent. A fromDate of DateTime.MinValue adds
                            // nothing, so page 2 gives "?page=2". Any other date is appended as
                            // "&fromDate=" with its invariant-culture text URL-encoded.
                            if (fromDate != DateTime.MinValue)
                            {
                                query += $"&fromDate={WebUtility.UrlEncode(fromDate.ToString("yyyy-MM-dd HH:mm:ss", System.Globalization.CultureInfo.InvariantCulture))}";
                            }

                            using (var response = await httpClient.GetAsync($"query/api/v6/mobile/clients{query}").ConfigureAwait(false))
                            {
                                // The await inside both usings lets parsing finish before the
                                // response and client are disposed.
                                return await ParseResponse<PaginateData<CustomerInfoJson>>(response).ConfigureAwait(false);
                            }
                        }
                    },
                    BuildPolicyContext(token)).ToR();
            }
            catch (Exception e)
            {
                return Either.Left<PaginateData<CustomerInfoJson>>();
            }
        }

        /// <summary>
        /// A customer of type Unknown is refused here, before GetUrl, which would throw for that type.
        /// </summary>
        public async Task<bool> New(Uri serverUri, ICustomerInfo customerInfo)
        {
            if (customerInfo.Type == CustomerTypeEnum.Unknown)
            {
                return false;
            }

            // Creation uses the bare type path, e.g. "command/v1/client/regular". The customer id
            // goes to the factory as its own argument rather than into the path.
            var url = GetUrl(customerInfo);
            var request = HttpRequestFactory.CreateCustomer(
                RequestTypeEnum.Create,
                serverUri,
                url,
                customerInfo.ToJson(),
                customerInfo.Id);

            // Any result other than RequestResultEnum.Success from TryExecute becomes false.
            return await TryExecute(request).ConfigureAwait(false) == RequestResultEnum.Success;
        }

        /// <summary>
        /// Sends the whole customer as an Update (PUT); a customer of type Unknown returns false with
        /// nothing queued.
        /// </summary>
        public async Task<bool> Update(Uri serverUri, ICustomerInfo customerInfo)
        {
            if (customerInfo.Type == CustomerTypeEnum.Unknown)
            {
                return false;
            }

            // For a Company customer this yields "command/v1/client/company/" followed by the Guid
            // in its default hyphenated form.
            var url = GetUrl(customerInfo)
                + $"/{customerInfo.Id}";

            var request = HttpRequestFactory.CreateCustomer(
                RequestTypeEnum.Update,
                serverUri,
                url,
                customerInfo.ToJson(),
                customerInfo.Id);

            return await TryExecute(request).ConfigureAwait(false) == RequestResultEnum.Success;
        }

        public async Task<bool> UpdateInterventionPlaceLocation(Uri serverUri, ICustomerInfo customerInfo)
        {
            // The path does not go through GetUrl, so no Unknown check is needed here.
            var url = $"command/v1/client/{customerInfo.Id}/intervention-place-location";
            // Only the location is sent, wrapped as the Value of a ValueJson, instead of the whole
            // customer JSON.
            var json = JsonConvert.SerializeObject(
                new ValueJson<Model.Raw.LocationRaw>
                {
                    Value = customerInfo.InterventionPlaceLocation.ToRaw()
                });

            // Uses the Update request type like Update, with the same customer id, but a narrower
            // path and body.
            var request = HttpRequestFactory.CreateCustomer(
                RequestTypeEnum.Update,
                serverUri,
                url,
                json,
                customerInfo.Id);

            return await TryExecute(request).ConfigureAwait(false) == RequestResultEnum.Success;
        }

        private static string GetUrl(ICustomerContact customerInfo)
        {
            // Any type other than Company or Regular, Unknown included, throws
            // NotImplementedException. This is why New and Update reject Unknown before calling
            // here.
            switch (customerInfo.Type)
            {
                case CustomerTypeEnum.Company:
                    return "command/v1/client/company";

                case CustomerTypeEnum.Regular:
                    return "command/v1/client/regular";

                default:
                    throw new NotImplementedException($"The customer type {customerInfo.Type} is not implemented");
            }
        }
    }
}
