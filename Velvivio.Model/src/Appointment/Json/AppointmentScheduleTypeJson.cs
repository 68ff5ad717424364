/*
 * Wraps a schedule type as a JSON object with one "value" field holding its lowercase string, an
 * empty string for Unknown.
 */
using Velvivio.Model.Appointment.ScheduleType;
using Newtonsoft.Json;

namespace Velvivio.Model.Appointment.Json
{
    public class AppointmentScheduleTypeJson
    {
        public AppointmentScheduleTypeJson(AppointmentScheduleTypeEnum scheduleType)
        {
            Value = scheduleType.AsString();
        }

        [JsonProperty("value")] public string Value { get; private set; }
    }
}
