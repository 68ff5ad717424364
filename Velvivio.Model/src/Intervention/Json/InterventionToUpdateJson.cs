/*
 * Partial update body for an intervention. Every member is optional, and any left null is omitted
 * from the output, so the request carries only the fields the caller set. Deadline is a string the
 * caller formats beforehand.
 */
using Velvivio.Model.Intervention.Type.Json;
using Velvivio.Model.Json;
using Newtonsoft.Json;

namespace Velvivio.Model.Intervention.Json
{
    public class InterventionToUpdateJson
    {
        [JsonProperty("type", NullValueHandling = NullValueHandling.Ignore)] public InterventionTypeSelectedJson Type { get; set; }
        [JsonProperty("status", NullValueHandling = NullValueHandling.Ignore)] public InterventionStatusJson Status { get; set; }
        [JsonProperty("customer_requests", NullValueHandling = NullValueHandling.Ignore)] public ValueJson CustomerRequests { get; set; }
        [JsonProperty("internal_notes", NullValueHandling = NullValueHandling.Ignore)] public ValueJson InternalNotes { get; set; }
        [JsonProperty("deadline", NullValueHandling = NullValueHandling.Ignore)] public string Deadline { get; set; }
    }
}
