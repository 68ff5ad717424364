/*
 * Holds one intervention in memory: its customer, status, priority, two appointment lists and a
 * CurrentAppointment that is never null after construction. The end, suspend, resume and cancel
 * methods act on CurrentAppointment first. They then look up the entry with the same Id in
 * Appointments and in AllAppointments, because appointments added through this class are stored in
 * those lists as clones, not as the same object. Derived properties count, label or sum
 * appointments from these lists. ToRaw flattens the state into strings and JSON for storage, and
 * Clone copies every appointment.
 */
namespace Velvivio.Model.Intervention;

using Appointment;
using Appointment.Status;
using Customer;
using Velvivio.Resource;
using static MoreLinq.Extensions.ForEachExtension;
using Newtonsoft.Json;
using Priority;
using Raw;
using ScheduledTask;
using Status;
using System;
using System.Collections.Generic;
using System.Linq;
using Toolkit.Extensions;
using Type;
using User;

public class InterventionModel : IIntervention, IScheduledTask
{
  private readonly IContact _customContact;
  public InterventionModel(
    Guid id, DateTime creationDate, string displayId, Guid? serviceDeliveryId,
    Guid? maintenanceContractId, IUser owner,
    ICustomerIntervention customer, IInterventionTypeSelected type,
    InterventionStatusEnum status, InterventionPriorityEnum priority,
    IAppointment currentAppointment, IList<IAppointment> allAppointments,
    IList<IAppointment> appointments, string customerRequests, string internalNotes,
    IContact customContact, DateTime? reopenDate
  )
  {
    Id                   = id;
    CreationDate         = creationDate;
    ServiceDeliveryId    = serviceDeliveryId;
    MaintenanceContractId = maintenanceContractId;
    DisplayId            = displayId;
    Owner                = owner;
    // A null current appointment becomes the empty placeholder, so the rest of the class tests
    // IsEmpty instead of null.
    CurrentAppointment   = currentAppointment ?? AppointmentModel.Empty();
    Customer             = customer;
    Type                 = type;
    Status               = status;
    Priority             = priority;
    // PreviousStatus starts equal to Status and only differs after UpdateStatus receives a
    // different value.
    PreviousStatus       = status;
    AllAppointments      = allAppointments;
    Appointments         = appointments;
    CustomerRequests     = customerRequests;
    InternalNotes        = internalNotes;
    ReopenDate           = reopenDate;
    _customContact       = customContact;
  }

  public Guid Id { get; }
  public DateTime CreationDate { get; }
  public string DisplayId { get; }
  public Guid? ServiceDeliveryId { get; }
  public Guid? MaintenanceContractId { get; }
  public IUser Owner { get; }
  public IAppointment CurrentAppointment { get; private set; }
  public ICustomerIntervention Customer { get; private set; }
  public IInterventionTypeSelected Type { get; }
  public InterventionStatusEnum Status { get; private set; }
  public InterventionPriorityEnum Priority { get; }
  public IList<IAppointment> AllAppointments { get; }
  public IList<IAppointment> Appointments { get; }
  public DateTime ? ReopenDate { get; }

  public string CustomerRequests { get; private set; }
  public string InternalNotes { get; private set; }

  /// <summary>
  /// Groups the non-cancelled appointments by repairman and checks for more than one group. All
  /// unassigned appointments share the key Guid.Empty. Example: A(r1), B(r1), C(no repairman) gives
  /// the keys r1 and Empty, a count of 2, so the result is true.
  /// </summary>
  public bool IsMultiRepairmen =>
    AllAppointments
    .Where(
      a =>
        a.Status != AppointmentStatusEnum.Cancelled
    )
    .DistinctBy(a => a.RepairmanId ?? Guid.Empty).Count() > 1;

  public string CustomerName {
    get {
      // Prefers the contact, which is the custom one or one built from Customer, and falls back to
      // the resource text when both are null.
      if (Contact != null) {
        return Contact.ReadableName;
      }

      if (Customer != null)
      {
        return Customer.ReadableName;
      }

      return AppResources.UnknownCustomer;
    }
  }

  public IContact Contact {
    get
    {
      // A custom contact wins. Otherwise a new Contact is built from Customer on every read, so
      // callers never share one instance.
      if (_customContact != null) {
        return _customContact;
      }
      else if (Customer != null) {
        return new Contact(Customer);
      }

      return null;
    }
  }

  public string TimeAppointmentLabel {
    get {
      // Planned and Ended show a start–end range, while Started and OnBreak show only the start
      // time. Any other status, such as Cancelled, gives NotAvailable.
      switch (CurrentAppointment.Status)
      {
        case AppointmentStatusEnum.Planned:
        case AppointmentStatusEnum.Ended:
          return GetTimeAppointmentLabel();

        case AppointmentStatusEnum.OnBreak:
        case AppointmentStatusEnum.Started:
          return GetOnlyStartTimeAppointmentLabel();

        default:
          return AppResources.NotAvailable;
      }
    }
  }

  public bool CanChangeEquipment
  {
    get
    {
      // Equipment can't change on an inactive intervention, or on a maintenance-type intervention
      // tied to a contract. In every other case it can.
      if (!Status.IsActive()) {
        return false;
      }
      if (Type.IsMaintenanceType) {
        if (MaintenanceContractId != null) {
          return false;
        }
      }

      return true;
    }
  }

  /// <summary>
  /// Each of these skips the current appointment by Id. The repairman variant searches Appointments
  /// instead of AllAppointments. It also needs both repairman ids to be set and equal, so
  /// unassigned appointments never match.
  /// </summary>
  public bool IsRemainsPlannedAppointments => AllAppointments.Any(x => x.Id != CurrentAppointment?.Id && x.Status == AppointmentStatusEnum.Planned);
  public bool IsRemainsPlannedAppointmentsForRepairman => Appointments.Any(x => x.Id != CurrentAppointment?.Id && x.Status == AppointmentStatusEnum.Planned && x.RepairmanId != null && CurrentAppointment.RepairmanId != null && x.RepairmanId == CurrentAppointment.RepairmanId);
  public bool IsRemainsInProgressAppointments => AllAppointments.Any(x => x.Id != CurrentAppointment?.Id && x.Status.OneOf(AppointmentStatusEnum.Started, AppointmentStatusEnum.OnBreak));
  /// <summary>
  /// Uses the same filter as IsRemainsPlannedAppointments. Example: current is planned and two
  /// other appointments are planned, giving a count of 2.
  /// </summary>
  public int RemainsPlannedAppointmentsCount => AllAppointments.Count(x => x.Id != CurrentAppointment?.Id && x.Status == AppointmentStatusEnum.Planned);

  public InterventionStatusEnum PreviousStatus { get; private set; }

  public void UpdateCustomer(ICustomerIntervention customer) => Customer = customer;

  public void UpdateStatus(InterventionStatusEnum newStatus)
  {
    // A repeated status is ignored, so PreviousStatus keeps the last real change. Example: going
    // from A to B and then setting B again leaves PreviousStatus as A.
    if (Status == newStatus) {
      return;
    }
    PreviousStatus = Status;
    Status         = newStatus;
  }

  public void UpdateCustomerRequests(string customerRequests) =>
    CustomerRequests = customerRequests;

  public void UpdateInternalNotes(string internalNotes) =>
    InternalNotes = internalNotes;

  /// <summary>
  /// Each list receives a clone only if the Id is absent, so duplicates are ignored. The passed
  /// object itself, not a clone, becomes current, and only when current is the empty placeholder.
  /// </summary>
  public void NewAppointment(IAppointment appointment)
  {
    if (AllAppointments.All(a => a.Id != appointment.Id)) {
      AllAppointments.Add(appointment.Clone());
    }

    if (Appointments.All(a => a.Id != appointment.Id)) {
      Appointments.Add(appointment.Clone());
    }

    if (CurrentAppointment.IsEmpty) {
      CurrentAppointment = appointment;
    }
  }

  public void EndAppointment(DateTime endDateTime)
  {
    // With only the placeholder there is nothing to end.
    if (CurrentAppointment.IsEmpty) { return; }

    // Only Started or OnBreak ends the current appointment. The list copies below receive End
    // whatever their status is.
    if (CurrentAppointment.Status == AppointmentStatusEnum.Started || CurrentAppointment.Status == AppointmentStatusEnum.OnBreak) {
      CurrentAppointment.End(endDateTime);
    }

    // The lists hold separate copies, so each one is updated by Id. If the Id is missing, the
    // null-conditional call is skipped.
    Appointments.FirstOrDefault(x => x.Id == CurrentAppointment.Id)?.End(endDateTime);
    AllAppointments.FirstOrDefault(x => x.Id == CurrentAppointment.Id)?.End(endDateTime);
  }

  public void SuspendAppointment(DateTime dateTime)
  {
    if (CurrentAppointment.IsEmpty) { return; }

    // Only a Started current appointment is suspended. The list copies are suspended without a
    // status check.
    if (CurrentAppointment.Status == AppointmentStatusEnum.Started) {
      CurrentAppointment.Suspend(dateTime);
    }
    Appointments.FirstOrDefault(x => x.Id == CurrentAppointment.Id)?.Suspend(dateTime);
    AllAppointments.FirstOrDefault(x => x.Id == CurrentAppointment.Id)?.Suspend(dateTime);
  }

  public void ResumeAppointment(DateTime dateTime)
  {
    if (CurrentAppointment.IsEmpty) { return; }

    // Only an OnBreak current appointment is resumed. The list copies are resumed without a status
    // check.
    if (CurrentAppointment.Status == AppointmentStatusEnum.OnBreak) {
      CurrentAppointment.Resume(dateTime);
    }
    Appointments.FirstOrDefault(x => x.Id == CurrentAppointment.Id)?.Resume(dateTime);
    AllAppointments.FirstOrDefault(x => x.Id == CurrentAppointment.Id)?.Resume(dateTime);
  }

  public void AddAppointmentStarted(IAppointment appointment)
  {
    // Throws before any list changes. Unlike NewAppointment, there is no duplicate check, and
    // CurrentAppointment is replaced unconditionally.
    if (appointment.Status != AppointmentStatusEnum.Started) {
      throw new ArgumentException("Appointment isn't started", nameof(appointment));
    }

    Appointments.Add(appointment.Clone());
    AllAppointments.Add(appointment.Clone());
    CurrentAppointment = appointment;
  }

  public void CancelAllPlannedAppointments()
  {
    // The placeholder is skipped. Every Planned entry in both lists is then cancelled, including
    // the copies of the current appointment.
    if (!CurrentAppointment.IsEmpty && CurrentAppointment.Status == AppointmentStatusEnum.Planned) {
      CurrentAppointment.Cancel();
    }

    Appointments.Where(x => x.Status == AppointmentStatusEnum.Planned).ForEach(x => x.Cancel());
    AllAppointments.Where(x => x.Status == AppointmentStatusEnum.Planned).ForEach(x => x.Cancel());
  }

  /// <summary>
  /// Type and the custom contact are stored as JSON text, and a null custom contact serializes to
  /// the JSON literal null. AppointmentIds lists only the ids in AllAppointments, as a JSON array.
  /// </summary>
  public InterventionRaw ToRaw() =>
  new ()
  {
    Id                     = Id.ToString(),
    CreationDate           = CreationDate.ToOffsetWithoutTimezone(),
    DisplayId              = DisplayId,
    OwnerId                = Owner?.Id.ToString(),
    ServiceDeliveryId      = ServiceDeliveryId?.ToString(),
    Type                   = JsonConvert.SerializeObject(Type.ToRaw()),
    Status                 = InterventionStatusHelper.AsString(Status),
    Priority               = InterventionPriorityHelper.AsString(Priority),
    CustomerRequests       = CustomerRequests,
    InternalNotes          = InternalNotes,
    CustomContact          = JsonConvert.SerializeObject(_customContact?.ToRaw()),
    ClientId               = Customer.Id.ToString(),
    MaintenanceContractId  = MaintenanceContractId?.ToString(),
    AppointmentIds         = JsonConvert.SerializeObject(
       AllAppointments.Select(a => a.Id.ToString())
    ),
    ReopenDate = ReopenDate?.ToOffsetWithoutTimezone()
  };

  /// <summary>
  /// Appointments are cloned one by one. Owner, Customer, Type and the custom contact are shared
  /// references. PreviousStatus resets to the current Status through the constructor.
  /// </summary>
  public IIntervention Clone() =>
  new InterventionModel(
    Id, CreationDate, DisplayId, ServiceDeliveryId, MaintenanceContractId, Owner,
    Customer, Type, Status, Priority,
    CurrentAppointment.Clone(),
    AllAppointments.Select(a => a.Clone()).ToList(),
    Appointments.Select(a => a.Clone()).ToList(),
    CustomerRequests, InternalNotes, _customContact, ReopenDate
  );

  /// <summary>
  /// Only Ended appointments in AllAppointments count, and the total is 0 when there are none.
  /// </summary>
  public float ElapsedTime =>
    AllAppointments
    .Where(appointment => appointment.Status == AppointmentStatusEnum.Ended)
    .Select(appointment => appointment.ElapsedTime)
    .Sum();

  private string GetTimeAppointmentLabel()
  {
    if (CurrentAppointment.IsEmpty) {
      return AppResources.NotAvailable;
    }

    // HH is the 24-hour hour, so 14:05 stays 14:05.
    var startTime = CurrentAppointment.StartDateTime.ToString("HH:mm");
    var endTime   = CurrentAppointment.EndDateTime.ToString("HH:mm");

    // 08:00 - 12:00 on the same day, 08:00 (16/05) - 12:00 (17/05) otherwise
    if (CurrentAppointment.StartDateTime.IsSameDay(CurrentAppointment.EndDateTime))
    {
      return $"{startTime} - {endTime}";
    }

    startTime = CurrentAppointment.StartDateTime.ToString("HH:mm (dd/MM)");
    endTime   = CurrentAppointment.EndDateTime.ToString("HH:mm (dd/MM)");

    return $"{startTime} - {endTime}";
  }

  private string GetOnlyStartTimeAppointmentLabel()
  {
    if (CurrentAppointment.IsEmpty) {
      return AppResources.NotAvailable;
    }

    // 08:00
    if (CurrentAppointment.StartDateTime.IsSameDay(DateTime.SpecifyKind(DateTime.Now, DateTimeKind.Utc)))
    {
      return CurrentAppointment.StartDateTime.ToString("HH:mm");
    }

    // 08:00 (16/05)
    return CurrentAppointment.StartDateTime.ToString("HH:mm (dd/MM)");
  }
}
