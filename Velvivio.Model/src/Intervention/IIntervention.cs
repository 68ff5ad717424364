/*
 * An intervention as a scheduled task. It holds identity, owner, customer, type, status, priority,
 * appointments, text notes and several counts and flags. Every property is read-only, so changes
 * go through the Update, appointment and cancel methods. EndAppointment, SuspendAppointment and
 * ResumeAppointment take only a DateTime, so the appointment they act on is never passed in. ToRaw
 * exports the intervention and Clone returns another IIntervention.
 */
using Velvivio.Model.Appointment;
using Velvivio.Model.Customer;
using Velvivio.Model.Intervention.Priority;
using Velvivio.Model.Intervention.Raw;
using Velvivio.Model.Intervention.Status;
using Velvivio.Model.Intervention.Type;
using Velvivio.Model.ScheduledTask;
using Velvivio.Model.User;

using System;
using System.Collections.Generic;

namespace Velvivio.Model.Intervention
{
    public interface IIntervention : IScheduledTask
    {
        Guid Id { get; }

        DateTime CreationDate { get; }

        string DisplayId { get; }

        Guid? ServiceDeliveryId { get; }

        Guid? MaintenanceContractId { get; }

        IUser Owner { get; }

        IAppointment CurrentAppointment { get; }

        ICustomerIntervention Customer { get; }

        IInterventionTypeSelected Type { get; }

        InterventionStatusEnum Status { get; }

        InterventionPriorityEnum Priority { get; }

        InterventionStatusEnum PreviousStatus { get; }

        IList<IAppointment> AllAppointments { get; }

        IList<IAppointment> Appointments { get; }

        string TimeAppointmentLabel { get; }

        string CustomerRequests { get; }

        string InternalNotes { get; }

        string CustomerName { get; }

        IContact Contact { get; }

        DateTime? ReopenDate { get; }

        bool IsMultiRepairmen { get; }

        bool IsRemainsPlannedAppointments { get; }

        bool IsRemainsPlannedAppointmentsForRepairman { get; }

        bool IsRemainsInProgressAppointments { get; }

        int RemainsPlannedAppointmentsCount { get; }

        /// <summary>
        /// ElapsedTime is a float here but a nullable double in ICustomerHistory, so moving a value
        /// between them needs a cast and a null check.
        /// </summary>
        float ElapsedTime { get; }

        bool CanChangeEquipment { get; }

        void NewAppointment(IAppointment currentAppointment);

        /// <summary>
        /// This takes the narrowed ICustomerIntervention view. An ICustomerInfo reference is not
        /// assignable to it, and ICustomerInfo.ToCustomerIntervention supplies one.
        /// </summary>
        void UpdateCustomer(ICustomerIntervention customer);

        void UpdateStatus(InterventionStatusEnum status);

        void UpdateCustomerRequests(string customerRequests);

        void UpdateInternalNotes(string internalNotes);

        void EndAppointment(DateTime endDateTime);

        void SuspendAppointment(DateTime dateTime);

        void ResumeAppointment(DateTime dateTime);

        void AddAppointmentStarted(IAppointment appointment);

        void CancelAllPlannedAppointments();

        /// <summary>
        /// Unlike IInterventionToCreate.ToRaw, this takes no display id, because DisplayId is
        /// already a member.
        /// </summary>
        InterventionRaw ToRaw();

        IIntervention Clone();
    }
}
