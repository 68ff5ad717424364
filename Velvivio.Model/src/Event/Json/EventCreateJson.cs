/*
 * JSON shape for creating an event: ids, the selected type, a comment, and start and end times.
 * The times are plain strings here, so the caller must format them; EventJson reads the same keys
 * as DateTimeOffset.
 */
using Velvivio.Model.Event.Status;
using Velvivio.Model.Event.Type.Json;
using Newtonsoft.Json;
using System;

namespace Velvivio.Model.Event.Json
{
    public class EventCreateJson
    {
        [JsonProperty("event_id")]
        public string EventId { get; set; }

        [JsonProperty("user_id")]
        public string UserId { get; set; }

        [JsonProperty("type")]
        public EventTypeSelectedJson Type { get; set; }

        [JsonProperty("comment")]
        public string Comment { get; set; }

        [JsonProperty("start_datetime")]
        public string StartDateTime { get; set; }

        [JsonProperty("end_datetime")]
        public string EndDateTime { get; set; }
    }
}
