/*
 * Wraps a starting point as a JSON object with one "value" field holding its string form, such as
 * "from_home".
 */
using Velvivio.Model.Appointment.StartingPoint;
using Newtonsoft.Json;

namespace Velvivio.Model.Appointment.Json
{
    public class AppointmentStartingPointJson
    {
        public AppointmentStartingPointJson(AppointmentStartingPointEnum startingPoint)
        {
            Value = startingPoint.AsString();
        }

        [JsonProperty("value")] public string Value { get; private set; }
    }
}
