/*
 * Builds the JSON body that starts an intervention on a given appointment.
 */
using Velvivio.Model.Appointment;
using Velvivio.Toolkit.Extensions;
using Newtonsoft.Json;

namespace Velvivio.Model.Intervention.Json
{
    public class InterventionToStartJson
    {
        [JsonProperty("appointment_id")] public string AppointmentId { get; set; }
        [JsonProperty("repairman_id")] public string RepairmanId { get; set; }
        [JsonProperty("start_date_time")] public string StartDateTime { get; set; }

        public static string ToJson(IAppointment appointment)
        {
            // The start time sent is the appointment's planned start, converted with ToZeroUtc.
            // The repairman id is written through ToString on whatever value the appointment
            // holds.
            return JsonConvert.SerializeObject(new InterventionToStartJson
            {
                AppointmentId = appointment.Id.ToString(),
                RepairmanId = appointment.RepairmanId.ToString(),
                StartDateTime = appointment.PlannedStartDateTime.ToZeroUtc()
            });
        }
    }
}
