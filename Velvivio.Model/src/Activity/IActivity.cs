/*
 * Contract implemented by ActivityModel: repairman, planned and executed times, status, elapsed
 * time and the linked intervention, which is the only member that can be replaced.
 */
using System;
using Velvivio.Model.Appointment.Status;
using Velvivio.Model.Intervention;

namespace Velvivio.Model.Activity
{
    public interface IActivity
    {
        Guid? RepairmanId { get; }
        DateTime PlannedStartDateTime { get; }
        DateTime PlannedEndDateTime { get; }
        DateTime? ExecutedStartDateTime { get; }
        DateTime? ExecutedEndDateTime { get; }
        AppointmentStatusEnum Status { get; }
        float ElapsedTime { get; }
        IIntervention Intervention { get; set; }
    }
}
