/*
 * Drives an intervention's lifecycle against the server: listing interventions page by page,
 * creating and updating them, planning or starting appointments, and moving them through waiting
 * for payment, paid, back to plan, scheduled start and cancellation. Get follows the inline query
 * pattern used for attachments and equipment: a 401 refresh policy, with any failure mapped to a
 * Left. Every other method builds a command through HttpRequestFactory.CreateIntervention with the
 * intervention and customer ids, plus the appointment id where one is involved, and runs it
 * through the inherited TryExecute. Create and update calls reduce that result to a bool. The
 * state transitions return the result enum together with an IRight for an
 * InterventionConflictJson, so callers can tell more outcomes apart.
 */
using System.Net;
using System.Net.Http;
using System.Threading.Tasks;
using Velvivio.DataSource.Authentication;
using Velvivio.DataSource.Cache;
using Velvivio.DataSource.Cache.Network;
using Velvivio.Model;
using Velvivio.Model.Appointment;
using Velvivio.Model.Appointment.Json;
using Velvivio.Model.Customer;
using Velvivio.Model.HttpRequest.Base;
using Velvivio.Model.Intervention;
using Velvivio.Model.Intervention.Json;
using Velvivio.Resource;
using Velvivio.Toolkit;
using Velvivio.Toolkit.Http;
using Velvivio.Toolkit.Http.Factory;
using Velvivio.Toolkit.Messaging.Application;
using Velvivio.Toolkit.Network;
using Velvivio.Toolkit.UserMessage;

namespace Velvivio.DataSource.Intervention
{
	public class InterventionRequest : RequestBase, IInterventionRequest
	{
		public InterventionRequest(
			IHttpClientFactory httpClientFactory,
			IAuthenticationRequest authenticationRequest,
			IConnectivity connectivity,
			INetworkRequestCache networkRequestCache,
			IAkavacheCache akavacheCache,
			IExceptionChecker exceptionChecker,
			IUserMessageManager userMessageManager,
			IApplicationMessagingService applicationMessagingService) : base(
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

		/// <summary>
		/// Same flow as the other paged queries, against the root interventions route. MinValue
		/// disables the fromDate filter, and an exception or a missing connection gives an empty
		/// Left.
		/// </summary>
		public async Task<IRight<PaginateData<InterventionJson>>> Get(System.Uri serverUri, int page, System.DateTime fromDate)
		{
			if (!IsConnected) { return Either.Left<PaginateData<InterventionJson>>(); }

			try
			{
				var token = await GetToken(serverUri);

				return (await RequestPolicy.RefreshTokenPolicy<IEither<int, PaginateData<InterventionJson>>>(
						r => r.IsLeft && r.L == (int)HttpStatusCode.Unauthorized, () => RefreshToken(serverUri))
					.ExecuteAsync(async context =>
					{
						using var httpClient = HttpClientFactory.Create(serverUri);

						httpClient.Timeout = Configuration.RequestTimeout;
						httpClient.AddAccept("application/json");

						// The token is taken from the policy context at each run rather than from
						// the local variable, so the value stored under "token" at that moment is
						// what is sent.
						if (context.TryGetValue("token", out var t))
						{
							httpClient.SetAuthorization("Bearer", t.ToString());
						}

						var apiUrl = $"?page={page}";
						if (fromDate != System.DateTime.MinValue)
						{
							apiUrl += $"&fromDate={WebUtility.UrlEncode(fromDate.ToString("yyyy-MM-dd HH:mm:ss", System.Globalization.CultureInfo.InvariantCulture))}";
						}

						using var response = await httpClient.GetAsync($"query/api/v6/mobile/interventions{apiUrl}")
							.ConfigureAwait(false);
						return await ParseResponse<PaginateData<InterventionJson>>(response).ConfigureAwait(false);
					}, BuildPolicyContext(token))).ToR();
			}
			catch (System.Exception)
			{
				return Either.Left<PaginateData<InterventionJson>>();
			}
		}

        /// <summary>
        /// Update the intervention on the server
        /// </summary>
        public async Task<bool> Update(System.Uri serverUri, IInterventionToUpdate interventionToUpdate)
        {
	        // The intervention id is both the URL segment and, with the customer id, the identity
	        // handed to the factory. Update uses RequestTypeEnum.Update rather than the Patch used
	        // by the state transitions below.
	        var apiUrl = $"command/v1/intervention/{interventionToUpdate.Intervention.Id}";
            var request = HttpRequestFactory.CreateIntervention(RequestTypeEnum.Update, serverUri, apiUrl,
                interventionToUpdate.ToJson(), interventionToUpdate.Intervention.Id,
                interventionToUpdate.Intervention.Customer.Id);

            var resultRequest = await TryExecute(request).ConfigureAwait(false);
            return resultRequest == RequestResultEnum.Success;
        }

        /// <summary>
        /// Create an intervention on the server
        /// </summary>
        public async Task<bool> New(System.Uri serverUri, IInterventionToCreate interventionToCreate)
        {
            // Creation posts to the collection route. The new intervention's Id and ClientId come
            // from interventionToCreate itself, so the id already exists before the server sees
            // the request.
            const string apiUrl = "command/v1/intervention";
            var request = HttpRequestFactory.CreateIntervention(RequestTypeEnum.Create, serverUri, apiUrl,
                interventionToCreate.ToJson(), interventionToCreate.Id, interventionToCreate.ClientId);

            var resultRequest = await TryExecute(request).ConfigureAwait(false);
            return resultRequest == RequestResultEnum.Success;
        }

        /// <summary>
        /// Plan a future appointment
        /// </summary>
        public async Task<bool> NewPlan(
            System.Uri serverUri,
            IIntervention intervention,
            IAppointment appointment,
            bool isSmsNotificationEnabled,
            bool isSynchronizationEnabled)
        {
            // NewPlan and NewStart send the same PlanInterventionToCreateJson body and the same
            // ids; they differ only in the plan versus start route.
            const string apiUrl = "command/v1/mobile/intervention/plan";
            var request = HttpRequestFactory.CreateIntervention(RequestTypeEnum.Create, serverUri, apiUrl,
                PlanInterventionToCreateJson.ToJson(intervention, appointment, isSmsNotificationEnabled, isSynchronizationEnabled), intervention.Id, intervention.Customer.Id, appointment.Id);

            var resultRequest = await TryExecute(request).ConfigureAwait(false);
            return resultRequest == RequestResultEnum.Success;
        }

		/// <summary>
		/// Start a new appointment
		/// </summary>
		public async Task<bool> NewStart(
			System.Uri serverUri,
			IIntervention intervention,
			IAppointment appointment,
			bool isSmsNotificationEnabled,
			bool isSynchronizationEnabled)
		{
			var id = intervention.Id;

			const string apiUrl = "command/v1/mobile/intervention/start";
			var request = HttpRequestFactory.CreateIntervention(RequestTypeEnum.Create, serverUri, apiUrl,
				PlanInterventionToCreateJson.ToJson(intervention, appointment, isSmsNotificationEnabled, isSynchronizationEnabled), id, intervention.Customer.Id, appointment.Id);

			var resultRequest = await TryExecute(request).ConfigureAwait(false);
			return resultRequest == RequestResultEnum.Success;
		}

		/// <summary>
		/// Finish the current intervention
		/// </summary>
		public async Task<(RequestResultEnum result, IRight<InterventionConflictJson> conflictJson)> WaitingForPayment(
            System.Uri serverUri,
            IIntervention intervention,
            System.DateTime endDateTime)
        {
            var apiUrl = $"command/v1/mobile/intervention/{intervention.Id}/waiting-for-payment";
            // intervention.CurrentAppointment must be set, because its id and endDateTime form the
            // body. A null appointment throws here, before any request is built, and this method
            // does not catch it.
            var request = HttpRequestFactory.CreateIntervention(RequestTypeEnum.Patch, serverUri, apiUrl,
                AppointmentToEndJson.ToJson(intervention.CurrentAppointment.Id, endDateTime),
                intervention.Id, intervention.Customer.Id);

            // The generic TryExecute returns the result enum plus an IRight for a decoded
            // InterventionConflictJson, which is passed back unchanged.
            return await TryExecute<InterventionConflictJson>(request).ConfigureAwait(false);
        }

        /// <summary>
        /// This overload serves callers that have only ids. It hits the same route with an empty
        /// body and the trailing false flag, so no appointment id or end time is sent.
        /// </summary>
        public async Task<(RequestResultEnum result, IRight<InterventionConflictJson> conflictJson)> WaitingForPayment(
	        System.Uri serverUri,
	        System.Guid interventionId,
	        System.Guid customerId)
        {
	        var apiUrl = $"command/v1/mobile/intervention/{interventionId}/waiting-for-payment";
	        var request = HttpRequestFactory.CreateIntervention(RequestTypeEnum.Patch, serverUri, apiUrl,
		        string.Empty,
		        interventionId, customerId, false);

	        return await TryExecute<InterventionConflictJson>(request).ConfigureAwait(false);
        }

        /// <summary>
        /// Paid the current intervention
        /// </summary>
        public async Task<(RequestResultEnum result, IRight<InterventionConflictJson> conflictJson)> Paid(
            System.Uri serverUri,
            IIntervention intervention)
        {
            // Paid sends no body; the route alone carries the transition.
            var apiUrl = $"command/v1/mobile/intervention/{intervention.Id}/paid";
            var request = HttpRequestFactory.CreateIntervention(RequestTypeEnum.Patch, serverUri, apiUrl,
                string.Empty,
                intervention.Id, intervention.Customer.Id, false);

            return await TryExecute<InterventionConflictJson>(request).ConfigureAwait(false);
        }

        /// <summary>
        /// Cancel all appointments linked to the current intervention
        /// </summary>
        public async Task<(RequestResultEnum result, IRight<InterventionConflictJson> conflictJson)> CancelAllAppointments(
            System.Uri serverUri,
            IIntervention intervention)
        {
            // One body-less PATCH cancels every appointment of the intervention; the intervention
            // id in the path is the only selector.
            var apiUrl = $"command/v1/mobile/intervention/{intervention.Id}/appointments/cancel";
            var request = HttpRequestFactory.CreateIntervention(RequestTypeEnum.Patch, serverUri, apiUrl,
                string.Empty,
                intervention.Id, intervention.Customer.Id, false);

            return await TryExecute<InterventionConflictJson>(request).ConfigureAwait(false);
        }

        /// <summary>
        /// Go back to plan appointment
        /// </summary>
        public async Task<(RequestResultEnum result, IRight<InterventionConflictJson> conflictJson)> BackToPlan(
            System.Uri serverUri,
            IIntervention intervention,
            IAppointment appointment,
            System.DateTime endDateTime)
        {
            var id = intervention.Id;
            // Back-to-plan is keyed on the intervention but also passes the appointment id to the
            // factory. Its body is built from the intervention, the appointment and endDateTime.
            var apiUrl = $"command/v1/mobile/intervention/{id}/back-plan";

            var request = HttpRequestFactory.CreateIntervention(RequestTypeEnum.Patch, serverUri, apiUrl,
                InterventionToBackPlanJson.ToJson(intervention, appointment, endDateTime),
                id, intervention.Customer.Id, appointment.Id);

            return await TryExecute<InterventionConflictJson>(request).ConfigureAwait(false);
        }

		/// <summary>
		/// Start the planify appointment
		/// </summary>
		public async Task<(RequestResultEnum result, IRight<InterventionConflictJson> conflictJson)> StartToSchedule(
			System.Uri serverUri,
			IIntervention intervention,
			IAppointment appointment)
		{
			// Starting a scheduled appointment sends a body built from the appointment alone; the
			// intervention contributes only ids.
			var apiUrl = $"command/v1/mobile/intervention/{intervention.Id}/to-schedule/start";
			var request = HttpRequestFactory.CreateIntervention(RequestTypeEnum.Patch, serverUri, apiUrl,
				InterventionToStartJson.ToJson(appointment),
				intervention.Id, intervention.Customer.Id, appointment.Id);

			return await TryExecute<InterventionConflictJson>(request).ConfigureAwait(false);
		}

		public async Task<(RequestResultEnum result, IRight<InterventionConflictJson> conflictJson)> Cancel(
			System.Uri serverUri,
			IIntervention intervention,
			bool? extendDeadlineContract,
			bool? disableRelaunchContract)
		{
			// The two nullable flags are forwarded as they are, so null, true and false each reach
			// InterventionToCancelJson, which decides how null is written.
			var apiUrl = $"command/v1/mobile/intervention/{intervention.Id}/cancel";
			var request = HttpRequestFactory.CreateIntervention(RequestTypeEnum.Patch, serverUri, apiUrl, 
				InterventionToCancelJson.ToJson(extendDeadlineContract, disableRelaunchContract),
				intervention.Id, intervention.Customer.Id);
            
			return await TryExecute<InterventionConflictJson>(request).ConfigureAwait(false);
		}
	}
}
