/*
 * Reads and changes the links between equipment and interventions on the server. Get pages through
 * intervention-equipment records with the same inline pattern as the other intervention queries: a
 * connectivity check, a token placed in the policy context, a refresh triggered by 401, and every
 * failure folded into a Left. Link and Unlink instead build create and delete commands through
 * HttpRequestFactory and run them via the inherited TryExecute, reporting only whether the result
 * was Success.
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
using Velvivio.Model.Intervention.Equipment;
using Velvivio.Model.Intervention.Equipment.Json;
using Velvivio.Model.Intervention.Raw;
using Velvivio.Resource;
using Velvivio.Toolkit;
using Velvivio.Toolkit.Http;
using Velvivio.Toolkit.Http.Factory;
using Velvivio.Toolkit.Messaging.Application;
using Velvivio.Toolkit.Network;
using Velvivio.Toolkit.UserMessage;

namespace Velvivio.DataSource.Intervention.Equipment
{
	public class InterventionEquipmentRequest : RequestBase, IInterventionEquipmentRequest
	{
        public InterventionEquipmentRequest(IHttpClientFactory httpClientFactory, IAuthenticationRequest authenticationRequest, 
            IConnectivity connectivity, INetworkRequestCache networkRequestCache, IAkavacheCache akavacheCache, 
            IExceptionChecker exceptionChecker, IUserMessageManager userMessageManager, IApplicationMessagingService applicationMessagingService) : 
            base(httpClientFactory, authenticationRequest, connectivity, networkRequestCache, akavacheCache, exceptionChecker, 
                userMessageManager, applicationMessagingService)
		{
		}

        /// <summary>
        /// Returns one page of equipment links. Passing DateTime.MinValue as fromDate leaves the
        /// date filter off, so page 1 requests only "?page=1".
        /// </summary>
        public async Task<IRight<PaginateData<InterventionEquipmentRaw>>> Get(Uri serverUri, int page, DateTime fromDate)
        {
            if (!IsConnected) { return Either.Left<PaginateData<InterventionEquipmentRaw>>(); }

            try
            {
                var token = await GetToken(serverUri);

                // A Left holding 401 is what makes the policy call RefreshToken for this server;
                // any other left value is returned as is.
                return (await RequestPolicy.RefreshTokenPolicy<IEither<int, PaginateData<InterventionEquipmentRaw>>>(
                        r => r.IsLeft && r.L == (int)HttpStatusCode.Unauthorized, () => RefreshToken(serverUri))
                    .ExecuteAsync(async context =>
                    {
                        using var httpClient = HttpClientFactory.Create(serverUri);

                        httpClient.Timeout = Configuration.RequestTimeout;
                        httpClient.AddAccept("application/json");

                        // The token is re-read from the context on each run rather than taken from
                        // the local variable.
                        if (context.TryGetValue("token", out var t))
                        {
                            httpClient.SetAuthorization("Bearer", t.ToString());
                        }

                        var apiUrl = $"?page={page}";
                        if (fromDate != DateTime.MinValue)
                        {
                            // The date is formatted with the invariant culture and URL-encoded, so
                            // its space and colons survive in the query string.
                            apiUrl += $"&fromDate={WebUtility.UrlEncode(fromDate.ToString("yyyy-MM-dd HH:mm:ss", System.Globalization.CultureInfo.InvariantCulture))}";
                        }

                        using var response = await httpClient.GetAsync($"query/api/v6/mobile/interventions/equipments{apiUrl}")
                            .ConfigureAwait(false);
                        return await ParseResponse<PaginateData<InterventionEquipmentRaw>>(response).ConfigureAwait(false);
                    }, BuildPolicyContext(token))).ToR();
            }
            catch (Exception)
            {
                // Any exception, including one from GetToken, yields the same empty Left as the
                // offline case.
                return Either.Left<PaginateData<InterventionEquipmentRaw>>();
            }
		}

        /// <summary>
        /// Link an equipment to an intervention.
        /// </summary>
        public async Task<bool> Link(Uri serverUri, Guid interventionId, IInterventionEquipmentInfo interventionEquipment)
        {
            // The equipment's own id identifies the request to the factory, while the body also
            // carries the link's InterventionEquipmentId.
            var equipmentId = interventionEquipment.Equipment.Id;
            var apiUrl = $"command/v1/intervention/{interventionId}/equipment";
            var request = HttpRequestFactory.CreateInterventionEquipment(RequestTypeEnum.Create, serverUri, apiUrl,
                InterventionEquipmentJson.ToJson(interventionEquipment.InterventionEquipmentId, equipmentId), equipmentId, interventionId);

            // Any result other than Success from TryExecute makes this return false.
            var resultRequest = await TryExecute(request).ConfigureAwait(false);
            return resultRequest == RequestResultEnum.Success;
        }

        /// <summary>
        /// Unlink an equipment to an intervention.
        /// </summary>
        public async Task<bool> Unlink(Uri serverUri, Guid interventionId, Guid equipmentId)
        {
            // Unlink needs only the ids: the equipment id is the last path segment and the body is
            // empty, with the same trailing false flag used by other body-less calls.
            var apiUrl = $"command/v1/intervention/{interventionId}/equipment/{equipmentId}";
            var request = HttpRequestFactory.CreateInterventionEquipment(RequestTypeEnum.Delete, serverUri, apiUrl,
                string.Empty, equipmentId, interventionId, false);

            var resultRequest = await TryExecute(request).ConfigureAwait(false);
            return resultRequest == RequestResultEnum.Success;
        }
	}
}
