/*
 * JSON body for a partial event update. Every property ignores nulls, so only the fields a caller
 * sets are written, and setting none gives an empty object.
 */
using Velvivio.Model.Event.Status;
using Velvivio.Model.Event.Type.Json;
using Newtonsoft.Json;
using System;

namespace Velvivio.Model.Event.Json
{
    public class EventUpdateJson
    {
        [JsonProperty("type", NullValueHandling = NullValueHandling.Ignore)]
        public EventTypeSelectedJson Type { get; set; }

        [JsonProperty("status", NullValueHandling = NullValueHandling.Ignore)]
        public EventStatusJson Status { get; set; }

        [JsonProperty("comment", NullValueHandling = NullValueHandling.Ignore)]
        public string Comment { get; set; }
        
        [JsonProperty("target_type", NullValueHandling = NullValueHandling.Ignore)]
        public string TargetType { get; set; }
    }
}
