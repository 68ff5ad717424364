/*
 * Converts an appointment into the JSON shape for a new appointment: ToModel copies the fields,
 * and ToJson serializes the result with Newtonsoft.Json under the snake_case names given in the
 * JsonProperty attributes.
 */
using Velvivio.Model.Json;
using Velvivio.Toolkit.Extensions;
using Newtonsoft.Json;

namespace Velvivio.Model.Appointment.Json
{
    public class NewAppointmentJson
    {
        /// <summary>
        /// Carries only the ids, planned times, schedule type and starting point; executed times,
        /// status and elapsed time are left out. Dates go through ToZeroUtc, and the Guid is
        /// written in its default hyphenated form.
        /// </summary>
        public static NewAppointmentJson ToModel(IAppointment appointment)
        {
            return new NewAppointmentJson
            {
                Id = appointment.Id.ToString(),
                RepairmanId = new NullableId(appointment.RepairmanId),
                PlannedStartDateTime = appointment.PlannedStartDateTime.ToZeroUtc(),
                PlannedEndDateTime = appointment.PlannedEndDateTime.ToZeroUtc(),
                ScheduleType = new AppointmentScheduleTypeJson(appointment.ScheduleType),
                StartingPoint = new AppointmentStartingPointJson(appointment.StartingPoint),
            };
        }

        public static string ToJson(IAppointment appointment)
        {
            var newAppointmentJson = ToModel(appointment);
            return JsonConvert.SerializeObject(newAppointmentJson);
        }

        /// <summary>
        /// Changing these attribute names changes the JSON keys in the output.
        /// </summary>
        [JsonProperty("appointment_id")]
        public string Id { get; set; }
        [JsonProperty("repairman_id")]
        public NullableId RepairmanId { get; set; }
        [JsonProperty("planned_start_date_time")]
        public string PlannedStartDateTime { get; set; }
        [JsonProperty("planned_end_date_time")]
        public string PlannedEndDateTime { get; set; }
        [JsonProperty("schedule_type")]
        public AppointmentScheduleTypeJson ScheduleType { get; set; }
        [JsonProperty("starting_point")]
        public AppointmentStartingPointJson StartingPoint { get; set; }
    }
}
