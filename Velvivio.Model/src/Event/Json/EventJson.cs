/*
 * Event as read from JSON. ToRaw turns it into an EventRaw row for SQLite storage.
 */
using Velvivio.Model.Event.Raw;
using Velvivio.Model.Event.Status;
using Velvivio.Model.Event.Type.Json;
using Velvivio.Model.EventType.Raw;
using Newtonsoft.Json;
using System;

namespace Velvivio.Model.Event.Json
{
    public class EventJson
    {
        [JsonProperty("event_id")]
        public string Id { get; set; }

        [JsonProperty("user_id")]
        public string UserId { get; set; }

        [JsonProperty("recurrence_id")]
        public string RecurrenceId { get; set; }

        [JsonProperty("status")]
        public string Status { get; set; }

        /// <summary>
        /// If start_datetime is missing, this keeps default(DateTimeOffset), which is its minimum
        /// value.
        /// </summary>
        [JsonProperty("start_datetime")]
        public DateTimeOffset StartDate { get; set; }

        [JsonProperty("end_datetime")]
        public DateTimeOffset EndDate { get; set; }

        [JsonProperty("comment")]
        public string Comment { get; set; }

        [JsonProperty("type")]
        public EventTypeSelectedRaw Type { get; set; }

        /// <summary>
        /// Copies each field across as is, except the nested type object. That object is serialized
        /// back to a JSON string, because EventRaw keeps it in a single string column. A null Type
        /// becomes the text "null".
        /// </summary>
        public EventRaw ToRaw() =>
            new EventRaw
            {
                Id = Id,
                UserId = UserId,
                RecurrenceId = RecurrenceId,
                Status = Status,
                StartDate = StartDate,
                EndDate = EndDate,
                Comment = Comment,
                Type = JsonConvert.SerializeObject(Type),
            };
    }
}
