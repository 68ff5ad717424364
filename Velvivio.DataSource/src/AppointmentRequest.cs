/*
 * Reads pages of appointments from a server and sends appointment commands such as create, start,
 * suspend, resume, end, cancel and replace. Get checks connectivity, then calls the query endpoint
 * inside a policy that refreshes the bearer token and retries when the server answers 401. Each
 * command method builds a path from the intervention id and, except for New, the appointment id,
 * and serializes a JSON body. It then hands the request built by HttpRequestFactory to the
 * inherited TryExecute, which yields a RequestResultEnum paired with optional conflict details.
 * The class keeps no fields of its own; connectivity, tokens and transport come from RequestBase.
 */
using System;
using System.Net;
using System.Threading.Tasks;
using Velvivio.DataSource.Authentication;
using Velvivio.DataSource.Cache;
using Velvivio.DataSource.Cache.Network;
using Velvivio.Model;
using Velvivio.Model.Appointment.Json;
using Velvivio.Model.Appointment.Raw;
using Velvivio.Model.HttpRequest.Base;
using Velvivio.Model.Intervention.Json;
using Velvivio.Model.Json;
using Velvivio.Resource;
using Velvivio.Toolkit;
using Velvivio.Toolkit.Extensions;
using Velvivio.Toolkit.Http;
using Velvivio.Toolkit.Http.Factory;
using Velvivio.Toolkit.Messaging.Application;
using Velvivio.Toolkit.Network;
using Velvivio.Toolkit.UserMessage;
using Newtonsoft.Json;
using Polly;

namespace Velvivio.DataSource
{
    /// <summary>
    /// Outcome of an appointment command, returned together with any conflict details.
    /// </summary>
    public enum RequestResultEnum
    {
        /// <summary>
        /// Failure is the first member, so it is the value 0 and also what
        /// default(RequestResultEnum) gives.
        /// </summary>
        Failure,
        BusinessRuleFailure,
        Success,
        Conflict
    }
}

namespace Velvivio.DataSource.Appointment
{
    /// <summary>
    /// Fetches appointment pages and sends appointment commands; transport, caching and token
    /// handling come from RequestBase.
    /// </summary>
    public class AppointmentRequest : RequestBase, IAppointmentRequest
    {
        /// <summary>
        /// All dependencies are forwarded to RequestBase unchanged; this class adds no state of its
        /// own.
        /// </summary>
        public AppointmentRequest(IHttpClientFactory httpClientFactory, IAuthenticationRequest authenticationRequest, IConnectivity connectivity,
            INetworkRequestCache networkRequestCache, IAkavacheCache akavacheCache, IExceptionChecker exceptionChecker, 
            IUserMessageManager userMessageManager, IApplicationMessagingService applicationMessagingService) :
            base(httpClientFactory, authenticationRequest, connectivity, networkRequestCache, akavacheCache, exceptionChecker, userMessageManager, applicationMessagingService)
        {
        }

        /// <summary>
        /// The result is one page of raw appointments; page is always sent, while fromDate is sent
        /// only when it is not DateTime.MinValue.
        /// </summary>
        public async Task<IRight<PaginateData<AppointmentRaw>>> Get(Uri serverUri, int page, DateTime fromDate)
        {
            // When offline no request is made and an empty Left is returned.
            if (!IsConnected)
                return Either.Left<PaginateData<AppointmentRaw>>();

            try
            {
                // The token is fetched once before the policy runs and is placed in the policy
                // context by BuildPolicyContext, where the request delegate reads it.
                var token = await GetToken(serverUri);
                // A Left carrying 401 triggers a token refresh and another attempt; any other
                // outcome is returned as it is.
                return (await RequestPolicy.RefreshTokenPolicy<IEither<int, PaginateData<AppointmentRaw>>>(r => r.IsLeft && r.L == 401, () => RefreshToken(serverUri))
                    .ExecuteAsync(async (context) =>
                    {
                        // A new client is created and disposed on every attempt, so the timeout,
                        // Accept header and authorization are set again for each try.
                        using (var httpClient = HttpClientFactory.Create(serverUri))
                        {
                            httpClient.Timeout = Configuration.RequestTimeout;
                            httpClient.AddAccept("application/json");
                            // The token is read from the policy context on each attempt, so a
                            // retry can carry the refreshed token rather than the one captured
                            // above.
                            if (context.TryGetValue("token", out var ctx))
                                httpClient.SetAuthorization("Bearer", ctx.ToString());

                            // For example, page 3 with fromDate set to DateTime.MinValue gives the
                            // query string "?page=3".
                            var extra = "?page=" + page;
                            // DateTime.MinValue means no lower bound, and the fromDate parameter
                            // is then left out.
                            if (fromDate != DateTime.MinValue)
                                extra += "&fromDate=" + WebUtility.UrlEncode(fromDate.ToString("yyyy-MM-dd HH:mm:ss", System.Globalization.CultureInfo.InvariantCulture));

                            // The path is relative and is resolved against the client that
                            // HttpClientFactory created for serverUri; the response is disposed
                            // once parsing finishes.
                            using (var response = await httpClient.GetAsync("query/api/v6/mobile/appointments" + extra).ConfigureAwait(false))
                            {
                                // ParseResponse yields an either whose Left holds an int, and the
                                // policy predicate compares that value with 401 to decide whether
                                // to refresh and retry.
                                return await ParseResponse<PaginateData<AppointmentRaw>>(response).ConfigureAwait(false);
                            }
                        }
                    }, BuildPolicyContext(token))).ToR();
            }
            catch (Exception)
            {
                // Any exception, including a failed refresh, comes back as an empty Left.
                return Either.Left<PaginateData<AppointmentRaw>>();
            }
        }

        /// <summary>
        /// Unlike the other commands, New has no appointment id in its path, because the
        /// appointment is being created under the intervention.
        /// </summary>
        public async Task<(RequestResultEnum, IRight<InterventionConflictJson>)> New(Uri serverUri, Guid interventionId, Model.Appointment.IAppointment appointment)
        {
            var requestRequestUri = $"command/v1/mobile/intervention/{interventionId}/appointment";
            // The trailing flag is true for every command except Cancel.
            var request = HttpRequestFactory.CreateAppointment(RequestTypeEnum.Create, serverUri, requestRequestUri, NewAppointmentJson.ToJson(appointment),
                interventionId, appointment.Id, true);
            // TryExecute is given InterventionConflictJson as the type into which any conflict
            // details are read.
            return await TryExecute<InterventionConflictJson>(request).ConfigureAwait(false);
        }

        /// <summary>
        /// Start records which repairman begins the appointment and when; both values go into a
        /// single JSON body.
        /// </summary>
        public async Task<(RequestResultEnum, IRight<InterventionConflictJson>)> Start(Uri serverUri, Guid interventionId, Guid appointmentId, Guid repairmanId, DateTime startDateTime)
        {
            var requestRequestUri = $"command/v1/mobile/intervention/{interventionId}/appointment/{appointmentId}/start";

            // AppointmentToStartJson serializes the repairman id and start time, unlike Suspend,
            // Resume and End, which send only a date.
            var request = HttpRequestFactory.CreateAppointment(RequestTypeEnum.Update, serverUri, requestRequestUri, AppointmentToStartJson.ToJson(repairmanId, startDateTime), 
                interventionId, appointmentId, true);
            return await TryExecute<InterventionConflictJson>(request).ConfigureAwait(false);
        }

        /// <summary>
        /// Suspend, Resume and End share the same shape and differ only in the final path segment.
        /// </summary>
        public async Task<(RequestResultEnum, IRight<InterventionConflictJson>)> Suspend(Uri serverUri, Guid interventionId, Guid appointmentId, DateTime dateTime)
        {
            var requestRequestUri = $"command/v1/mobile/intervention/{interventionId}/appointment/{appointmentId}/suspend";
            // Suspend, Resume and End send a single Value holding the date from ToZeroUtc.
            var jsonPostContent = JsonConvert.SerializeObject(new ValueJson { Value = dateTime.ToZeroUtc() });

            // Update is the request type for every state change; only New uses Create.
            var request = HttpRequestFactory.CreateAppointment(RequestTypeEnum.Update, serverUri, requestRequestUri, jsonPostContent, interventionId, appointmentId, true);
            return await TryExecute<InterventionConflictJson>(request).ConfigureAwait(false);
        }

        public async Task<(RequestResultEnum, IRight<InterventionConflictJson>)> Resume(Uri serverUri, Guid interventionId, Guid appointmentId, DateTime dateTime)
        {
            var requestRequestUri = $"command/v1/mobile/intervention/{interventionId}/appointment/{appointmentId}/resume";
            var jsonPostContent = JsonConvert.SerializeObject(new ValueJson { Value = dateTime.ToZeroUtc() });

            var request = HttpRequestFactory.CreateAppointment(RequestTypeEnum.Update, serverUri, requestRequestUri, jsonPostContent, interventionId, appointmentId, true);
            return await TryExecute<InterventionConflictJson>(request).ConfigureAwait(false);
        }

        public async Task<(RequestResultEnum, IRight<InterventionConflictJson>)> End(Uri serverUri, Guid interventionId, Guid appointmentId, DateTime endDate)
        {
            var requestRequestUri = $"command/v1/mobile/intervention/{interventionId}/appointment/{appointmentId}/end";
            // End is built the same way as Suspend and Resume, with endDate passed through
            // ToZeroUtc before it is serialized.
            var jsonPostContent = JsonConvert.SerializeObject(new ValueJson { Value = endDate.ToZeroUtc() });

            var request = HttpRequestFactory.CreateAppointment(RequestTypeEnum.Update, serverUri, requestRequestUri, jsonPostContent, interventionId, appointmentId, true);
            return await TryExecute<InterventionConflictJson>(request).ConfigureAwait(false);
        }

        /// <summary>
        /// Cancel needs no date or other data, so only the ids in the path and the request identify
        /// the change.
        /// </summary>
        public async Task<(RequestResultEnum, IRight<InterventionConflictJson>)> Cancel(Uri serverUri, Guid interventionId, Guid appointmentId)
        {
            var requestRequestUri = $"command/v1/mobile/intervention/{interventionId}/appointment/{appointmentId}/cancel";
            // Cancel sends an empty body and is the only command built with the flag set to false.
            var request = HttpRequestFactory.CreateAppointment(RequestTypeEnum.Update, serverUri, requestRequestUri, string.Empty, interventionId, appointmentId, false);
            return await TryExecute<InterventionConflictJson>(request).ConfigureAwait(false);
        }

        /// <summary>
        /// Replace combines a path that addresses the current appointment with a body that
        /// describes its successor.
        /// </summary>
        public async Task<(RequestResultEnum, IRight<InterventionConflictJson>)> Replace(Uri serverUri, Guid interventionId, Guid currentAppointmentId,
            Model.Appointment.IAppointment appointment)
        {
            var requestRequestUri = $"command/v1/mobile/intervention/{interventionId}/appointment/{currentAppointmentId}/replace";
            // The body uses the same NewAppointmentJson serialization as New, so the server
            // receives a replacement in the same shape as a fresh appointment.
            var jsonPostContent = NewAppointmentJson.ToJson(appointment);

            // The path names the appointment being replaced, while the request records the id of
            // the new appointment.
            var request = HttpRequestFactory.CreateAppointment(RequestTypeEnum.Update, serverUri, requestRequestUri, jsonPostContent, interventionId, appointment.Id, true);
            return await TryExecute<InterventionConflictJson>(request).ConfigureAwait(false);
        }
    }
}
