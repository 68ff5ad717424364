/*
 * Holds one repairman's activity on an intervention: planned and executed times, status, and a
 * stored worked time that overrides any duration computed from the dates. ElapsedTime uses
 * executed times where they exist, otherwise planned ones, and passes them with the stored value
 * to CalculElapsedTime.
 */
using System;
using Velvivio.Model.Appointment.Status;
using Velvivio.Model.Intervention;

namespace Velvivio.Model.Activity
{
    public class ActivityModel : IActivity
    {
        /// <summary>
        /// Private, and read only by ElapsedTime; null means the duration has to come from the
        /// dates.
        /// </summary>
        private readonly float? _workedTime;

        public ActivityModel(
            Guid? repairmanId,
            DateTime plannedStartDateTime,
            DateTime plannedEndDateTime,
            DateTime? executedStartDateTime,
            DateTime? executedEndDateTime,
            AppointmentStatusEnum status,
            float? workedTime,
            IIntervention intervention
            )
        {
            RepairmanId = repairmanId;
            PlannedStartDateTime = plannedStartDateTime;
            PlannedEndDateTime = plannedEndDateTime;
            ExecutedStartDateTime = executedStartDateTime;
            ExecutedEndDateTime = executedEndDateTime;
            Status = status;
            Intervention = intervention;

            _workedTime = workedTime;
        }

        public Guid? RepairmanId { get; }
        public DateTime PlannedStartDateTime { get; }
        public DateTime PlannedEndDateTime { get; }
        public DateTime? ExecutedStartDateTime { get; }
        public DateTime? ExecutedEndDateTime { get; }
        public AppointmentStatusEnum Status { get; }

        /// <summary>
        /// Start and end fall back separately, so an executed start of 9:15 with no executed end
        /// and a planned end of 10:00 gives 45 minutes.
        /// </summary>
        public float ElapsedTime => CalculElapsedTime(_workedTime, (ExecutedStartDateTime == null ? PlannedStartDateTime : ExecutedStartDateTime)!.Value, (ExecutedEndDateTime == null ? PlannedEndDateTime : ExecutedEndDateTime)!.Value);

        public IIntervention Intervention { get; set; }

        public static float CalculElapsedTime(float? workedTime, DateTime startDate, DateTime endDate)
        {
            if (workedTime != null)
                return workedTime.Value;

            // The result is an absolute number of minutes, so swapped dates still give a positive
            // value: 10:30 to 9:00 yields 90.
            return Convert.ToSingle(Math.Abs(endDate.Subtract(startDate).TotalMinutes));
        }
    }
}
