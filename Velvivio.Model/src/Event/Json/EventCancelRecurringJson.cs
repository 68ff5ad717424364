/*
 * JSON body holding only target_type, for cancelling a recurring event.
 */
using Newtonsoft.Json;

namespace Velvivio.Model.Event.Json
{
    public class EventCancelRecurringJson
    {
        public EventCancelRecurringJson()
        {
        }
        
        [JsonProperty("target_type")]
        public string TargetType { get; set; }
    }
}
