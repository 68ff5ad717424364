/*
 * Wraps an event status as a JSON object whose single value field holds the status string. Unknown
 * becomes an empty string.
 */
using Velvivio.Model.Event.Status;
using Newtonsoft.Json;

namespace Velvivio.Model.Event.Json
{
    public class EventStatusJson
    {
        public EventStatusJson(EventStatusEnum status) => Value = EventStatusHelper.AsString(status);

        [JsonProperty("value")]
        public string Value { get; private set; }
    }
}
