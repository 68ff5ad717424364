/*
 * Wraps an intervention status as an object with a single value key, filled by converting the enum
 * to its string form.
 */
using Velvivio.Model.Intervention.Status;
using Newtonsoft.Json;

namespace Velvivio.Model.Intervention.Json
{
    public class InterventionStatusJson
    {
        public InterventionStatusJson(InterventionStatusEnum status)
        {
            Value = InterventionStatusHelper.AsString(status);
        }

        [JsonProperty("value")] public string Value { get; private set; }
    }
}
