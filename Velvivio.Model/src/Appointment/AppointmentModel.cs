/*
 * Holds one appointment's planned and executed times, status and accumulated worked time, and
 * moves it through a start, break, resume and end cycle. Start sets the executed start; Suspend
 * adds the minutes since the last resume (or since the start) to WorkedTime and goes OnBreak;
 * Resume records the break end; End adds the final stretch and closes the appointment. WorkedTime
 * and LastBreakEndDateTime are the state these methods share, so the total is only right when
 * calls follow that order. ToRaw and FromConflict convert to and from string-keyed transfer
 * shapes, and CanUserSee filters appointments for the connected user.
 */
using System;
using System.Linq;
using Velvivio.Model.Appointment.Calendar;
using Velvivio.Model.Appointment.Raw;
using Velvivio.Model.Appointment.ScheduleType;
using Velvivio.Model.Appointment.Status;
using Velvivio.Model.Appointment.StartingPoint;
using Velvivio.Model.Intervention.Json;
using Velvivio.Model.User;
using Velvivio.Model.User.AuthorizedAction;
using Velvivio.Toolkit;
using Velvivio.Toolkit.Extensions;
using MoreLinq.Extensions;

namespace Velvivio.Model.Appointment
{
    public class AppointmentModel : IAppointment
    {
        /// <summary>
        /// Stores every argument as given with no checks, so an end before the start or a
        /// WorkedTime that disagrees with the dates is kept unchanged.
        /// </summary>
        public AppointmentModel(
            Guid id,
            Guid interventionId,
            Guid? repairmanId,
            DateTime plannedStartDateTime,
            DateTime plannedEndDateTime,
            DateTime? executedStartDateTime,
            DateTime? executedEndDateTime,
            AppointmentStatusEnum status,
            AppointmentScheduleTypeEnum scheduleType,
            AppointmentStartingPointEnum startingPoint,
            DateTime? lastBreakEndDateTime,
            float? workedTime)
        {
            Id = id;
            InterventionId = interventionId;
            RepairmanId = repairmanId;
            PlannedStartDateTime = plannedStartDateTime;
            PlannedEndDateTime = plannedEndDateTime;
            ExecutedStartDateTime = executedStartDateTime;
            ExecutedEndDateTime = executedEndDateTime;
            Status = status;
            ScheduleType = scheduleType;
            StartingPoint = startingPoint;
            LastBreakEndDateTime = lastBreakEndDateTime;
            WorkedTime = workedTime;
        }

        #region Empty

        /// <summary>
        /// Placeholder whose Id is Guid.Empty, so IsEmpty reports true for it; status is Unknown
        /// and the starting point NotSpecified.
        /// </summary>
        public static AppointmentModel Empty()
        {
            return new AppointmentModel(Guid.Empty, Guid.Empty, default(Guid?), DateTime.MinValue, DateTime.MinValue,
                default(DateTime?), default(DateTime?), AppointmentStatusEnum.Unknown,
                AppointmentScheduleTypeEnum.Unknown, AppointmentStartingPointEnum.NotSpecified, default(DateTime?),
                default(float?));
        }

        #endregion

        #region Can User See Me

        /// <summary>
        /// Unassigned appointments are hidden first unless the user holds
        /// ShowUnaffectedInterventionsMobile, so even an administrator without that action never
        /// sees them; the administrator shortcut only applies after that check.
        /// </summary>
        public bool CanUserSee(IUser connectedUser)
        {
            if (!connectedUser.AuthorizedActions.Contains(UserAuthorizedActionEnum.ShowUnaffectedInterventionsMobile))
            {
                if (RepairmanId == null)
                    return false;
            }

            if (connectedUser.IsAdministrator && Toolkit.AppSettings.AdvancedSettings.ShowAllScheduledTasksEnabled)
                return true;

            // default for a Guid? is null, so this passes unassigned appointments (already cleared
            // above) and those assigned to this user.
            return RepairmanId == default || RepairmanId == connectedUser.Id;
        }

        #endregion

        #region Method(s)

        /// <summary>
        ///     This method allow to start an appointment by setting a startDateTime.
        /// </summary>
        public void Start(DateTime executedStartDateTime)
        {
            // Leaves WorkedTime and LastBreakEndDateTime untouched, so any time from an earlier
            // cycle is kept.
            Status = AppointmentStatusEnum.Started;
            ExecutedStartDateTime = executedStartDateTime;
        }

        /// <summary>
        ///     This method allow to end an appointment by setting a endDateTime.
        /// </summary>
        public void End(DateTime executedEndDateTime)
        {
            // Ending while on break sets the break end to the end time, so the segment added below
            // is zero and only time counted by Suspend remains; e.g. start 9:00, Suspend at 10:00
            // gives 60, End at 10:30 still gives 60.
            if (Status == AppointmentStatusEnum.OnBreak)
                LastBreakEndDateTime = executedEndDateTime;

            if (LastBreakEndDateTime != null)
            {
                var lastBreakEndDateTime = (DateTime)LastBreakEndDateTime;

                // Adds the minutes since the last resume; e.g. resumed 10:30, ended 11:15 adds 45.
                WorkedTime = WorkedTime.GetValueOrDefault() + Convert.ToSingle((executedEndDateTime - lastBreakEndDateTime).TotalMinutes);
            }
            else
            {
                // With no break recorded the segment runs from the executed start, or the planned
                // start when the appointment was never started.
                DateTime startDateTime = ExecutedStartDateTime ?? PlannedStartDateTime;

                WorkedTime = WorkedTime.GetValueOrDefault() + Convert.ToSingle((executedEndDateTime - startDateTime).TotalMinutes);
            }

            Status = AppointmentStatusEnum.Ended;
            ExecutedEndDateTime = executedEndDateTime;
        }

        /// <summary>
        ///     This method allow to suspend an appointment by adding the time worked so far.
        /// </summary>
        public void Suspend(DateTime startDateTime)
        {
            // Closes the current working segment; e.g. start 9:00, Suspend at 10:00 gives 60,
            // Resume at 10:20, Suspend at 11:00 gives 60 + 40 = 100 minutes.
            if (LastBreakEndDateTime != null)
            {
                var lastBreakEndDateTime = (DateTime)LastBreakEndDateTime;

                WorkedTime = WorkedTime.GetValueOrDefault() + Convert.ToSingle((startDateTime - lastBreakEndDateTime).TotalMinutes);
            }
            else
            {
                DateTime plannedStartDateTime = ExecutedStartDateTime ?? PlannedStartDateTime;

                WorkedTime = WorkedTime.GetValueOrDefault() + Convert.ToSingle((startDateTime - plannedStartDateTime).TotalMinutes);
            }

            Status = AppointmentStatusEnum.OnBreak;
        }

        /// <summary>
        ///     This method allow to resume an appointment by setting a lastBreakEndDateTime.
        /// </summary>
        public void Resume(DateTime endDateTime)
        {
            // This time becomes the start of the next segment counted by Suspend, End and
            // ElapsedTime.
            LastBreakEndDateTime = endDateTime;
            Status = AppointmentStatusEnum.Started;
        }

        /// <summary>
        ///     This method allow to cancel an appointment.
        /// </summary>
        public void Cancel()
        {
            // Only the status changes; worked time and executed dates are kept.
            Status = AppointmentStatusEnum.Cancelled;
        }

        /// <summary>
        /// Builds a new instance with the same values, so status changes on the copy leave the
        /// original as it was.
        /// </summary>
        public IAppointment Clone()
        {
            return new AppointmentModel(Id, InterventionId, RepairmanId, PlannedStartDateTime, PlannedEndDateTime,
                ExecutedStartDateTime, ExecutedEndDateTime, Status, ScheduleType, StartingPoint, LastBreakEndDateTime,
                WorkedTime);
        }

        /// <summary>
        /// Enums become their lowercase strings, ids become strings, and absent repairman or
        /// executed dates stay null.
        /// </summary>
        public AppointmentRaw ToRaw()
        {
            return new AppointmentRaw
            {
                Id = Id.ToString(),
                Status = Status.AsString(),
                ScheduleType = ScheduleType.AsString(),
                StartingPoint = StartingPoint.AsString(),
                RepairmanId = RepairmanId?.ToString(),
                PlannedStartDate = PlannedStartDateTime.ToOffsetWithoutTimezone(),
                PlannedEndDate = PlannedEndDateTime.ToOffsetWithoutTimezone(),
                InterventionId = InterventionId.ToString(),
                ExecutedStartDate = ExecutedStartDateTime?.ToOffsetWithoutTimezone() ?? default(DateTimeOffset?),
                ExecutedEndDate = ExecutedEndDateTime?.ToOffsetWithoutTimezone() ?? default(DateTimeOffset?),
                LastBreakEndDateTime = LastBreakEndDateTime?.ToOffsetWithoutTimezone() ?? default(DateTimeOffset?), 
                WorkedTime = WorkedTime
            };
        }

        #endregion

        #region Raw Method(s)

        /// <summary>
        /// Guid.Parse throws on a malformed appointment id, while a missing or malformed repairman
        /// id becomes null; unknown status, schedule or starting point strings map to Unknown or
        /// NotSpecified. The intervention id comes from the argument and date offsets are dropped
        /// through .DateTime.
        /// </summary>
        public static IAppointment FromConflict(InterventionAppointmentConflict appointment, Guid interventionId)
        {
            var appointmentId = Guid.Parse(appointment.Id);

            Guid? repairmanId = Guid.TryParse(appointment.RepairmanId, out Guid result) ? result : default(Guid?);

            AppointmentStatusEnum status = AppointmentStatusHelper.ToEnum(appointment.Status.Value);
            AppointmentScheduleTypeEnum scheduleType = AppointmentScheduleTypeHelper.ToEnum(appointment.ScheduleType.Value);
            AppointmentStartingPointEnum startingPoint = AppointmentStartingPointHelper.ToEnum(appointment.StartingPoint.Value);

            return new AppointmentModel(appointmentId, interventionId, repairmanId, appointment.PlannedStartDateTime.DateTime,
                appointment.PlannedEndDateTime.DateTime,
                appointment.ExecutedStartDateTime?.DateTime ?? default(DateTime?),
                appointment.ExecutedEndDateTime?.DateTime ?? default(DateTime?), status, scheduleType, startingPoint,
                appointment.LastBreakEndDateTime?.DateTime ?? default(DateTime?), appointment.WorkedTime);
        }

        #endregion

        #region Properties

        public Guid Id { get; }
        public Guid InterventionId { get; }
        /// <summary>
        /// Settable from outside, unlike the other identity fields, so an appointment can be
        /// reassigned in place.
        /// </summary>
        public Guid? RepairmanId { get; set; }
        public DateTime PlannedStartDateTime { get; }
        public DateTime PlannedEndDateTime { get; }
        public DateTime? ExecutedStartDateTime { get; private set; }
        public DateTime? ExecutedEndDateTime { get; private set; }
        public AppointmentStatusEnum Status { get; private set; }
        public AppointmentScheduleTypeEnum ScheduleType { get; }
        public AppointmentStartingPointEnum StartingPoint { get; }
        public DateTime? LastBreakEndDateTime { get; private set; }
        /// <summary>
        /// Minutes, since every update adds TimeSpan.TotalMinutes.
        /// </summary>
        public float? WorkedTime { get; private set; }


        public bool IsEmpty => Id == Guid.Empty;

        /// <summary>
        /// Anything other than Ended or Cancelled counts, including Planned, Driving and Unknown.
        /// </summary>
        public bool IsInProgress
        {
            get
            {
                switch (Status)
                {
                    case AppointmentStatusEnum.Ended:
                    case AppointmentStatusEnum.Cancelled:
                        return false;
                    default:
                        return true;
                }
            }
        }

        public DateTime StartDateTime
        {
            get
            {
                // A Planned appointment always reports its planned start, even if an executed
                // start is set.
                if (Status != AppointmentStatusEnum.Planned && ExecutedStartDateTime != null)
                    return ExecutedStartDateTime.Value;

                return PlannedStartDateTime;
            }
        }

        public DateTime EndDateTime
        {
            get
            {
                // Same rule as StartDateTime, applied to the end.
                if (Status != AppointmentStatusEnum.Planned && ExecutedEndDateTime != null)
                    return ExecutedEndDateTime.Value;

                return PlannedEndDateTime;
            }
        }

        public float ElapsedTime
        {
            get
            {
                // The local clock reading is only relabelled with the UTC kind, not converted, and
                // Math.Abs below turns times still in the future into positive minutes.
                var now = DateTime.SpecifyKind(DateTime.Now, DateTimeKind.Utc);

                switch (Status)
                {
                    // While on break the stored total is frozen; without one it falls back to the
                    // minutes from the start to now.
                    case AppointmentStatusEnum.OnBreak:
                        if (WorkedTime != null)
                            return WorkedTime.Value;

                        DateTime onBreakStartDateTime = ExecutedStartDateTime ?? PlannedStartDateTime;

                        return Convert.ToSingle(Math.Abs(now.Subtract(onBreakStartDateTime).TotalMinutes));
                    case AppointmentStatusEnum.Started:
                        if (LastBreakEndDateTime != null)
                        {
                            DateTime lastBreakEndDateTime = (DateTime)LastBreakEndDateTime;

                            // Live segment plus the stored total; e.g. 60 worked, resumed 10:20,
                            // now 10:50 gives 90.
                            return Convert.ToSingle(Math.Abs(now.Subtract(lastBreakEndDateTime).TotalMinutes)) +
                                   WorkedTime.GetValueOrDefault();
                        }

                        DateTime startedStartDateTime = ExecutedStartDateTime ?? PlannedStartDateTime;

                        // No break yet, so all time since the executed or planned start counts.
                        return Convert.ToSingle(Math.Abs(now.Subtract(startedStartDateTime).TotalMinutes));
                    case AppointmentStatusEnum.Ended:
                        // An ended appointment normally has WorkedTime from End; otherwise the
                        // span between end and start is used.
                        if (WorkedTime != null)
                            return WorkedTime.Value;

                        DateTime endStartDateTime = ExecutedStartDateTime ?? PlannedStartDateTime;
                        DateTime endEndDateTime = ExecutedEndDateTime ?? PlannedEndDateTime;

                        return Convert.ToSingle(Math.Abs(endEndDateTime.Subtract(endStartDateTime).TotalMinutes));
                    // Planned, Driving, Cancelled and Unknown report zero.
                    default:
                        return 0;
                }
            }
        }

        #endregion
    }
}
