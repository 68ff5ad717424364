/*
 * JSON shape of the event type attached to an event. EventJson reads it, and ToRaw serializes it
 * to a string for EventRaw.Type.
 */
using Newtonsoft.Json;

namespace Velvivio.Model.Event.Raw
{
    public class EventTypeSelectedRaw
    {
        [JsonProperty("event_type_id")]
        public string Id { get; set; }

        [JsonProperty("name")]
        public string Name{ get; set; }

        [JsonProperty("color")]
        public string Color{ get; set; }

        [JsonProperty("is_displayed_on_mobile")]
        public bool IsDisplayed{ get; set; }
    }
}
