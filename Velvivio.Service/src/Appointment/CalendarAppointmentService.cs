/*
 * Builds one week of calendar entries for the connected user by merging intervention appointments
 * and events read from local caches. Each source is filtered by a LINQ expression given to its
 * cache, and an async builder turns each matching raw row into a calendar item, loading the
 * related intervention or user. What is visible depends on whether the user is an administrator,
 * on the user's authorized actions and on advanced app settings. Without a connected user the
 * result is empty; otherwise intervention entries come first, followed by events.
 */
using Velvivio.DataSource.Cache.Appointment;
using Velvivio.DataSource.Cache.Event;
using Velvivio.Model.Appointment.Calendar;
using Velvivio.Model.Appointment.Raw;
using Velvivio.Model.Appointment.ScheduleType;
using Velvivio.Model.Appointment.Status;
using Velvivio.Model.Event;
using Velvivio.Model.Event.Raw;
using Velvivio.Model.Event.Status;
using Velvivio.Model.Event.Type;
using Velvivio.Model.Intervention;
using Velvivio.Model.User;
using Velvivio.Model.User.AuthorizedAction;
using Velvivio.Service.Intervention;
using Velvivio.Service.User;
using Velvivio.Toolkit;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace Velvivio.Service.Appointment
{
    public class CalendarAppointmentService : ICalendarAppointmentService
    {
        private readonly IAppointmentCache _appointmentCache;
        private readonly IEventCache _eventCache;
        private readonly IUserService _userService;
        private readonly IInterventionService _interventionService;

        public CalendarAppointmentService(
            IAppointmentCache appointmentCache,
            IEventCache eventCache,
            IUserService userService,
            IInterventionService interventionService)
        {
            _appointmentCache = appointmentCache;
            _eventCache = eventCache;
            _userService = userService;
            _interventionService = interventionService;
        }

        public async Task<IList<CalendarScheduledTask>> Get(DateTime firstDayOfWeek, DateTime lastDayOfWeek)
        {
            IEither<string, IUser> connectedUser = await _userService.GetConnectedUser().ConfigureAwait(false);
            if (connectedUser.IsLeft)
            {
                return new List<CalendarScheduledTask>();
            }
            // The caches hold DateTimeOffset values, so the bounds are converted: a Utc DateTime
            // gets a zero offset, while a Local or Unspecified one gets the device's local offset.
            var oFirstDayOfWeek = (DateTimeOffset)firstDayOfWeek;
            var oLastDayOfWeek = (DateTimeOffset)lastDayOfWeek;

            IList<CalendarInterventionAppointment> calendarInterventionAppointments =
                await InternalGetCalendarInterventionAppointments(connectedUser.R, oFirstDayOfWeek, oLastDayOfWeek)
                    .ConfigureAwait(false);

            IList<CalendarEventAppointment> calendarEventAppointments =
                await InterventionGetCalendarEventAppointments(connectedUser.R, oFirstDayOfWeek, oLastDayOfWeek)
                    .ConfigureAwait(false);

            IEnumerable<CalendarScheduledTask> calendarInterventionAppointmentsCast =
                calendarInterventionAppointments.Cast<CalendarScheduledTask>();
            IEnumerable<CalendarScheduledTask> calendarEventAppointmentsCast =
                calendarEventAppointments.Cast<CalendarScheduledTask>();

            return calendarInterventionAppointmentsCast.Concat(calendarEventAppointmentsCast).ToList();
        }

        private Task<IList<CalendarInterventionAppointment>> InternalGetCalendarInterventionAppointments(IUser connectedUser,
            DateTimeOffset firstDayOfWeek, DateTimeOffset lastDayOfWeek)
        {
            // The id and status texts are computed once here and captured by the expression, which
            // compares raw string columns.
            string sConnectedUserId = connectedUser.Id.ToString();
            string sPlanned = AppointmentStatusHelper.AsString(AppointmentStatusEnum.Planned);
            string sStarted = AppointmentStatusHelper.AsString(AppointmentStatusEnum.Started);
            string sEnded = AppointmentStatusHelper.AsString(AppointmentStatusEnum.Ended);

            // Seeing other repairmen's entries needs both administrator rights and the
            // ShowAllScheduledTasksEnabled setting.
            bool showAll = connectedUser.IsAdministrator && Toolkit.AppSettings.AdvancedSettings.ShowAllScheduledTasksEnabled;
            bool showUnaffectedInterventions =
                connectedUser.AuthorizedActions.Contains(UserAuthorizedActionEnum.ShowUnaffectedInterventionsMobile);

            // A row matches when three rules hold. Status: Planned or Started always, Ended only
            // while ShowEndedCalendarInterventionsEnabled is on. Repairman: unassigned rows if the
            // user may show unaffected interventions, the user's own rows, and other repairmen's
            // rows when showAll is set. Date: the planned or executed start lies inside the
            // inclusive bounds, so an appointment planned the week before but started this week
            // still shows; a null executed start lets only the planned start match.
            System.Linq.Expressions.Expression<Func<AppointmentRaw, bool>> func =
                (a) => (a.Status == sPlanned || a.Status == sStarted ||
                (a.Status == sEnded && Toolkit.AppSettings.AdvancedSettings.ShowEndedCalendarInterventionsEnabled)) &&
                (a.RepairmanId == null && showUnaffectedInterventions || a.RepairmanId == sConnectedUserId ||
                (a.RepairmanId != null && a.RepairmanId != sConnectedUserId && showAll)) &&
                ((a.PlannedStartDate >= firstDayOfWeek && a.PlannedStartDate <= lastDayOfWeek) ||
                (a.ExecutedStartDate >= firstDayOfWeek && a.ExecutedStartDate <= lastDayOfWeek));

            return _appointmentCache.Select
                (func, x => BuildCalendarInterventionAppointment(connectedUser.IsAdministrator, x));
        }

        private Task<IList<CalendarEventAppointment>> InterventionGetCalendarEventAppointments(IUser connectedUser,
            DateTimeOffset firstDayOfWeek, DateTimeOffset lastDayOfWeek)
        {
            // With events turned off in settings, an already completed empty list is returned and
            // the event cache is not queried.
            if (!Toolkit.AppSettings.AdvancedSettings.ShowEventsEnabled)
            {
                return Task.FromResult((IList<CalendarEventAppointment>)new List<CalendarEventAppointment>());
            }

            string sConnectedUserId = connectedUser.Id.ToString();
            string sPlanned = EventStatusHelper.AsString(EventStatusEnum.Planned);

            bool showAll = connectedUser.IsAdministrator && Toolkit.AppSettings.AdvancedSettings.ShowAllScheduledTasksEnabled;

            // Only Planned events are kept, for this user or for everyone when showAll is set;
            // there is no unassigned case. Unlike appointments, an event must lie wholly inside
            // the bounds: one that starts before lastDayOfWeek but ends after it is left out.
            System.Linq.Expressions.Expression<Func<EventRaw, bool>> func =
                (e) => e.Status == sPlanned && (showAll || e.UserId == sConnectedUserId) &&
                (e.StartDate >= firstDayOfWeek && e.EndDate <= lastDayOfWeek);

            return _eventCache.Select(func, x => BuildCalendarEventAppointment(connectedUser.IsAdministrator, x));
        }

        /// <summary>
        /// Returns null when the intervention cannot be loaded, and that null goes back to the
        /// cache's Select as the item for this row.
        /// </summary>
        private async Task<CalendarInterventionAppointment> BuildCalendarInterventionAppointment(bool isAdmin,
            AppointmentRaw appointment)
        {
            // Intervention

            Guid id = Guid.Parse(appointment.InterventionId);
            IEither<
                string,
                IIntervention> interventionEither =
                await _interventionService.GetForCalendarInterventionAppointment(id).ConfigureAwait(false);
            if (interventionEither.IsLeft)
            {
                return null;
            }
            var intervention = interventionEither.R;

            // Repairman

            Guid? repairmanId = Guid.TryParse(appointment.RepairmanId, out Guid repairmanIdParsed)
                ? (Guid?)repairmanIdParsed
                : null;
            // Unassigned or malformed repairman ids leave repairman null; a parsable id is
            // resolved through GetOrDefault.
            IUser repairman = repairmanId != null ? await _userService.GetOrDefault(repairmanId.Value).ConfigureAwait(false) : null;

            // Appointment

            AppointmentStatusEnum status = AppointmentStatusHelper.ToEnum(appointment.Status);
            // The entry spans the planned times while planned; once started it begins at the
            // executed start, and an ended one stops at the executed end. An entry never ends
            // before it starts.
            DateTime? startDate = appointment.ExecutedStartDate?.DateTime;
            // Started entries keep the planned end: an executed start of 11:00 with a planned end
            // of 10:00 becomes an 11:00 to 11:00 entry after the clamp.
            DateTime? endDate = appointment.PlannedEndDate.DateTime;
            if (status == AppointmentStatusEnum.Planned)
            {
                startDate = appointment.PlannedStartDate.DateTime;
            }
            else if (status == AppointmentStatusEnum.Ended)
            {
                endDate = appointment.ExecutedEndDate?.DateTime;
            }

            // startDate.Value and endDate.Value throw if the executed date needed for this status
            // is missing.
            return new CalendarInterventionAppointment(
                Guid.Parse(appointment.Id),
                intervention,
                repairman,
                startDate.Value,
                endDate.Value < startDate.Value ? startDate.Value : endDate.Value,
                status,
                appointment.StartingPoint,
                false,
                isAdmin
            );
        }

        private async Task<CalendarEventAppointment> BuildCalendarEventAppointment(bool isAdmin, EventRaw eventRaw)
        {
            // The event type is stored as JSON text; a deserialization error propagates, and a
            // type not marked as displayed yields null instead of an entry.
            var type = new EventTypeSelected(JsonConvert.DeserializeObject<EventTypeSelectedRaw>(eventRaw.Type));
            if(!type.IsDisplayed)
            {
                return null;
            }

            Guid id = Guid.Parse(eventRaw.Id);

            // Unlike appointments, an event's user id is required: Guid.Parse throws if it is
            // missing or malformed, and the user is fetched with Get rather than GetOrDefault.
            Guid repairmanId = Guid.Parse(eventRaw.UserId);
            // A missing or malformed recurrence id becomes null.
            Guid? recurrenceId = Guid.TryParse(eventRaw.RecurrenceId, out Guid recurrenceIdParsed)
                ? (Guid?)recurrenceIdParsed
                : null;
            EventStatusEnum status = EventStatusHelper.ToEnum(eventRaw.Status);
            // This await has no ConfigureAwait(false), so unlike the other awaits here it resumes
            // on the captured context.
            IUser repairman = await _userService.Get(repairmanId);

          
            var eventt = new EventModel(
                  id,
                  repairman,
                  recurrenceId,
                  eventRaw.StartDate.DateTime,
                  eventRaw.EndDate.DateTime,
                  status,
                  type,
                  eventRaw.Comment);
            
            return new CalendarEventAppointment(eventt, false, isAdmin);
        }
    }
}
