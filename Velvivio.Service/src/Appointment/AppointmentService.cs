/*
 * Serves the appointments of interventions from two sides. One is a local cache, read through
 * queries whose raw rows BuildAppointment maps to models and written through Insert. The other is
 * a server, reached at the URI held in settings, that receives create, start, suspend, resume,
 * end, replace and cancel requests. Each server call returns the request's result with a conflict
 * payload or an empty Left, and the calls that act on the intervention's current appointment first
 * check that it exists. None of the server calls writes to the cache; the UpdateCache and cancel
 * methods do that separately.
 */
using Velvivio.DataSource;
using Velvivio.DataSource.Appointment;
using Velvivio.DataSource.Cache.Appointment;
using Velvivio.Model.Appointment;
using Velvivio.Model.Appointment.Raw;
using Velvivio.Model.Appointment.ScheduleType;
using Velvivio.Model.Appointment.StartingPoint;
using Velvivio.Model.Appointment.Status;
using Velvivio.Model.Intervention;
using Velvivio.Model.Intervention.Json;
using Velvivio.Service.Settings;
using Velvivio.Toolkit;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace Velvivio.Service.Appointment
{
    public class AppointmentService : IAppointmentService
    {
        private readonly IAppointmentRequest _appointmentRequest;
        private readonly IAppointmentCache _appointmentCache;
        private readonly ISettingsService _settingsService;

        public AppointmentService(
            IAppointmentRequest appointmentRequest,
            IAppointmentCache appointmentCache,
            ISettingsService settingsService)
        {
            _appointmentRequest = appointmentRequest;
            _appointmentCache = appointmentCache;
            _settingsService = settingsService;
        }

        /// <summary>
        /// Looks up the given ids in the cache and maps each raw row through BuildAppointment; how
        /// missing or repeated ids are handled is left to the cache.
        /// </summary>
        public async Task<IList<IAppointment>> Get(IEnumerable<string> appointmentsId)
        {
            return await _appointmentCache.Find(appointmentsId, BuildAppointment)
                .ConfigureAwait(false);
        }

        public async Task<IList<IAppointment>> GetFromIntervention(Guid interventionId)
        {
            // Cached intervention ids are text, so matching depends on them having the same form
            // as Guid.ToString(), lowercase with hyphens. Results are keyed by planned start.
            string sInterventionId = interventionId.ToString();
            return await _appointmentCache.Select(x => x.InterventionId == sInterventionId,
                x => x.PlannedStartDate, BuildAppointment).ConfigureAwait(false);
        }

        public async Task CancelAllPlannedAppointmentsInCache(IIntervention intervention)
        {
            // Only Planned appointments are cancelled; Started or Ended ones are left as they are.
            // Each is passed as its Clone() to CancelAppointmentInCache, which calls Cancel on
            // what it receives.
            IList<Task> visitsToCancel = intervention.AllAppointments
               .Where(x => x.Status == AppointmentStatusEnum.Planned)
               .Select(x => CancelAppointmentInCache(x.Clone())).ToArray();

            // All cache writes start before any is awaited; if one fails, the others still run and
            // the returned task faults once every write has finished.
            await Task.WhenAll(visitsToCancel);
        }

        public async Task<(RequestResultEnum, IRight<InterventionConflictJson>)> New(IIntervention intervention,
            IAppointment appointment)
        {
            // New does not look at CurrentAppointment: the given appointment is sent together with
            // the intervention's id.
            Uri serverUri = await _settingsService.GetServerUri().ConfigureAwait(false);
            return await _appointmentRequest.New(serverUri, intervention.Id, appointment)
                .ConfigureAwait(false);
        }

        public async Task<(RequestResultEnum, IRight<InterventionConflictJson>)> Start(IIntervention intervention,
            Guid repairmanId, DateTime startDateTime)
        {
            // Without a current appointment there is no id to address, so the request is refused
            // with Failure and an empty Left before settings or the network are touched. Suspend,
            // Resume, End, Replace and Cancel use the same guard.
            if (intervention.CurrentAppointment.IsEmpty)
            {
                return (RequestResultEnum.Failure, Either.Left<InterventionConflictJson>());
            }

            Uri serverUri = await _settingsService.GetServerUri().ConfigureAwait(false);
            // Start is the only transition here that also sends a repairman id.
            return await _appointmentRequest.Start(
                    serverUri,
                    intervention.Id,
                    intervention.CurrentAppointment.Id,
                    repairmanId,
                    startDateTime)
                .ConfigureAwait(false);
        }

        public async Task<(RequestResultEnum, IRight<InterventionConflictJson>)> Suspend(IIntervention intervention,
            DateTime dateTime)
        {
            if (intervention.CurrentAppointment.IsEmpty)
            {
                return (RequestResultEnum.Failure, Either.Left<InterventionConflictJson>());
            }
            Uri serverUri = await _settingsService.GetServerUri().ConfigureAwait(false);
            return await _appointmentRequest.Suspend(
                    serverUri,
                    intervention.Id,
                    intervention.CurrentAppointment.Id,
                    dateTime)
                .ConfigureAwait(false);
        }

        public async Task<(RequestResultEnum, IRight<InterventionConflictJson>)> Resume(IIntervention intervention,
            DateTime dateTime)
        {
            if (intervention.CurrentAppointment.IsEmpty)
            {
                return (RequestResultEnum.Failure, Either.Left<InterventionConflictJson>());
            }
            Uri serverUri = await _settingsService.GetServerUri().ConfigureAwait(false);
            return await _appointmentRequest.Resume(
                    serverUri,
                    intervention.Id,
                    intervention.CurrentAppointment.Id,
                    dateTime)
                .ConfigureAwait(false);
        }

        public async Task<(RequestResultEnum, IRight<InterventionConflictJson>)> End(IIntervention intervention,
            DateTime endDateTime)
        {
            if (intervention.CurrentAppointment.IsEmpty)
            {
                return (RequestResultEnum.Failure, Either.Left<InterventionConflictJson>());
            }
            Uri serverUri = await _settingsService.GetServerUri().ConfigureAwait(false);
            return await _appointmentRequest.End(
                    serverUri,
                    intervention.Id,
                    intervention.CurrentAppointment.Id,
                    endDateTime)
                .ConfigureAwait(false);
        }

        public async Task<(RequestResultEnum, IRight<InterventionConflictJson>)> Replace(IIntervention intervention,
            IAppointment appointment)
        {
            if (intervention.CurrentAppointment.IsEmpty)
            {
                return (RequestResultEnum.Failure, Either.Left<InterventionConflictJson>());
            }
            Uri serverUri = await _settingsService.GetServerUri().ConfigureAwait(false);
            // Replace targets the current appointment's id and sends the given appointment
            // alongside it.
            return await _appointmentRequest.Replace(
                    serverUri,
                    intervention.Id,
                    intervention.CurrentAppointment.Id,
                    appointment)
                .ConfigureAwait(false);
        }

        public async Task<(RequestResultEnum, IRight<InterventionConflictJson>)> Cancel(IIntervention intervention)
        {
            if (intervention.CurrentAppointment.IsEmpty)
            {
                return (RequestResultEnum.Failure, Either.Left<InterventionConflictJson>());
            }
            Uri serverUri = await _settingsService.GetServerUri().ConfigureAwait(false);
            // Cancel sends only the two ids; nothing is changed in the cache.
            return await _appointmentRequest.Cancel(
                    serverUri,
                    intervention.Id,
                    intervention.CurrentAppointment.Id)
                .ConfigureAwait(false);
        }

        public async Task UpdateCache(IAppointment appointment)
        {
            // The model is converted to its raw row form, the shape the cache stores, before
            // insertion.
            await _appointmentCache.Insert(appointment.ToRaw()).ConfigureAwait(false);
        }

        public async Task UpdateCache(IEnumerable<AppointmentRaw> appointments)
        {
            await _appointmentCache.Insert(appointments).ConfigureAwait(false);
        }

        public async Task CancelAppointmentInCache(IAppointment appointment)
        {
            // Cancel mutates the appointment passed in and must run before ToRaw so that the
            // stored row carries the cancelled state; swapping the two would write the old status.
            appointment.Cancel();
            await _appointmentCache.Insert(appointment.ToRaw()).ConfigureAwait(false);
        }

        /// <summary>
        /// Maps a cached row back to a model. Id and InterventionId go through Guid.Parse, which
        /// throws on null or malformed text, while a missing or malformed RepairmanId becomes null.
        /// Dates keep only the clock time of each DateTimeOffset: 09:30+02:00 becomes 09:30 with
        /// DateTimeKind.Unspecified. Absent executed dates, break end and worked time stay null.
        /// </summary>
        public IAppointment BuildAppointment(AppointmentRaw appointment)
        {
            Guid id = Guid.Parse(appointment.Id);
            Guid interventionId = Guid.Parse(appointment.InterventionId);
            Guid? repairmanId = Guid.TryParse(appointment.RepairmanId, out Guid repairmanIdParsed)
                ? (Guid?)repairmanIdParsed
                : null;
            AppointmentStatusEnum status = AppointmentStatusHelper.ToEnum(appointment.Status);
            AppointmentScheduleTypeEnum scheduleType = AppointmentScheduleTypeHelper.ToEnum(appointment.ScheduleType);
            AppointmentStartingPointEnum startingPoint = AppointmentStartingPointHelper.ToEnum(appointment.StartingPoint);
            DateTime plannedStartDate = appointment.PlannedStartDate.DateTime;
            DateTime plannedEndDate = appointment.PlannedEndDate.DateTime;
            DateTime? executedStartDate = appointment.ExecutedStartDate?.DateTime;
            DateTime? executedEndDate = appointment.ExecutedEndDate?.DateTime;
            AppointmentStatusEnum modelStatus = status;
            AppointmentScheduleTypeEnum modelScheduleType = scheduleType;
            AppointmentStartingPointEnum modelStartingPoint = startingPoint;
            DateTime? lastBreakEndDateTime = appointment.LastBreakEndDateTime?.DateTime;
            float? workedTime = appointment.WorkedTime;
            return new AppointmentModel(
                id,
                interventionId,
                repairmanId,
                plannedStartDate,
                plannedEndDate,
                executedStartDate,
                executedEndDate,
                modelStatus,
                modelScheduleType,
                modelStartingPoint,
                lastBreakEndDateTime,
                workedTime);
        }
    }
}
