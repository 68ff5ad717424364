/*
 * Wraps a status as a JSON object with one "value" field holding its lowercase string form.
 */
using Velvivio.Model.Appointment.Status;
using Newtonsoft.Json;

namespace Velvivio.Model.Appointment.Json
{
    public class AppointmentStatusJson
    {
        public AppointmentStatusJson(AppointmentStatusEnum status)
        {
            Value = status.AsString();
        }

        [JsonProperty("value")] public string Value { get; private set; }
    }
}
