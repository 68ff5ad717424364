/*
 * SQLite row for one cached event, filled by EventJson.ToRaw. The selected event type is stored as
 * a serialized JSON string in Type.
 */
using Velvivio.Model.Cache;
using Newtonsoft.Json;
using SQLite;
using System;

namespace Velvivio.Model.Event.Raw
{
    public class EventRaw : SQLiteObject
    {
        [JsonProperty("event_id")]
        [PrimaryKey, Indexed]
        public string Id { get; set; }

        [JsonProperty("user_id")]
        [Indexed]
        public string UserId { get; set; }

        [JsonProperty("recurrence_id")]
        [Indexed]
        public string RecurrenceId { get; set; }

        [JsonProperty("status")]
        [Indexed]
        public string Status { get; set; }

        [JsonProperty("start_datetime")]
        [Indexed]
        public DateTimeOffset StartDate { get; set; }

        [JsonProperty("end_datetime")]
        [Indexed]
        public DateTimeOffset EndDate { get; set; }

        [JsonProperty("comment")]
        public string Comment { get; set; }

        /// <summary>
        /// Its JSON key is event_Type rather than type. Serializing this class therefore does not
        /// produce the type key that EventJson reads, and the value is a string, not an object.
        /// </summary>
        [JsonProperty("event_Type")]
        public string Type { get; set; }
    }
}
