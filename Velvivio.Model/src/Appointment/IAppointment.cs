/*
 * Contract for an appointment with planned and executed times, separate start and end times,
 * status, schedule type and starting point, and a check of whether a connected user can see it.
 * Start, End, Suspend and Resume each take a time, while Cancel takes none. Clone and ToRaw give
 * copies and the raw form, and RepairmanId is the only property that can be reassigned.
 */
using System;
using Velvivio.Model.Appointment.Raw;
using Velvivio.Model.Appointment.ScheduleType;
using Velvivio.Model.Appointment.StartingPoint;
using Velvivio.Model.Appointment.Status;
using Velvivio.Model.User;

namespace Velvivio.Model.Appointment
{
    public interface IAppointment
    {
        Guid Id { get; }
        Guid InterventionId { get; }
        Guid? RepairmanId { get; set; }
        DateTime PlannedStartDateTime { get; }
        DateTime PlannedEndDateTime { get; }
        DateTime? ExecutedStartDateTime { get; }
        DateTime? ExecutedEndDateTime { get; }
        DateTime StartDateTime { get; }
        DateTime EndDateTime { get; }
        AppointmentStatusEnum Status { get; }
        AppointmentScheduleTypeEnum ScheduleType { get; }
        AppointmentStartingPointEnum StartingPoint { get; }
        float ElapsedTime { get; }
        bool IsEmpty { get; }
        bool IsInProgress { get; }
        bool CanUserSee(IUser connectedUser);

        void Start(DateTime startDateTime);
        void End(DateTime endDateTime);
        void Suspend(DateTime startDateTime);
        void Resume(DateTime endDateTime);
        void Cancel();

        IAppointment Clone();
        AppointmentRaw ToRaw();
    }
}
