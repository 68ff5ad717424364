/*
 * Event type as read from JSON. ToRaw turns it into an EventTypeRaw for SQLite storage.
 */
using Velvivio.Model.EventType.Raw;using Newtonsoft.Json;
using SQLite;

namespace Velvivio.Model.EventType.Json
{
    public class EventTypeJson
    {
        [JsonProperty("event_type_id")]
        public string Id { get; set; }

        [JsonProperty("name")]
        public string Name { get; set; }

        [JsonProperty("color")]
        public string Color { get; set; }

        [JsonProperty("is_displayed_on_mobile")]
        public bool IsDisplayedOnMobile { get; set; }

        /// <summary>
        /// Copies the four fields one to one. Nothing is serialized here, because EventTypeRaw
        /// keeps each field in its own column.
        /// </summary>
        public EventTypeRaw ToRaw() =>
            new EventTypeRaw
            {
                Id = Id,
                Name = Name,
                Color = Color,
                IsDisplayedOnMobile = IsDisplayedOnMobile,
            };
    }
}
