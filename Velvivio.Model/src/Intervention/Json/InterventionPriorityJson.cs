/*
 * Wraps an intervention priority as an object with a single value key, filled by converting the
 * enum to its string form.
 */
using Velvivio.Model.Intervention.Priority;
using Newtonsoft.Json;

namespace Velvivio.Model.Intervention.Json
{
    public class InterventionPriorityJson
    {
        public InterventionPriorityJson(InterventionPriorityEnum priority)
        {
            Value = InterventionPriorityHelper.AsString(priority);
        }

        [JsonProperty("value")] public string Value { get; private set; }
    }
}
