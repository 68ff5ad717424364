/*
 * Builds one JSON body that both ends the intervention's current appointment at a given time and
 * describes a new appointment to plan. Every time is passed through ToZeroUtc before it is
 * written.
 */
using System;
using Velvivio.Model.Appointment;
using Velvivio.Model.Appointment.Json;
using Velvivio.Model.Json;
using Velvivio.Toolkit.Extensions;
using Newtonsoft.Json;

namespace Velvivio.Model.Intervention.Json
{
    public class InterventionToBackPlanJson
    {
        [JsonProperty("appointment_ended")] public AppointmentToEndJson AppointmentEnded { get; set; }
        [JsonProperty("new_appointment")] public NewAppointmentJson NewAppointment { get; set; }

        public static string ToJson(IIntervention intervention, IAppointment appointment, DateTime endDateTime)
        {
            // The ended appointment comes from intervention.CurrentAppointment, not from the
            // appointment argument, so a null current appointment throws. The argument only
            // supplies the new appointment's fields, and its repairman id is wrapped in
            // NullableId.
            return JsonConvert.SerializeObject(new InterventionToBackPlanJson
            {
                AppointmentEnded = new AppointmentToEndJson
                {
                    AppointmentId = intervention.CurrentAppointment.Id.ToString(),
                    EndDateTime = endDateTime.ToZeroUtc()
                },
                NewAppointment = new NewAppointmentJson
                {
                    Id = appointment.Id.ToString(),
                    RepairmanId = new NullableId(appointment.RepairmanId),
                    PlannedStartDateTime = appointment.PlannedStartDateTime.ToZeroUtc(),
                    PlannedEndDateTime = appointment.PlannedEndDateTime.ToZeroUtc(),
                    ScheduleType = new AppointmentScheduleTypeJson(appointment.ScheduleType),
                    StartingPoint = new AppointmentStartingPointJson(appointment.StartingPoint)
                }
            });
        }
    }
}
