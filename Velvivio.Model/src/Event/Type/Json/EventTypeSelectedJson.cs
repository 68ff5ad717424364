/*
 * Copies a selected event type into a JSON shape whose properties serialize under the snake_case
 * names in the attributes below. The Guid is written as a string under event_type_id.
 */
namespace Velvivio.Model.Event.Type.Json
{
    using Newtonsoft.Json;

    public class EventTypeSelectedJson
    {
        public EventTypeSelectedJson(IEventTypeSelected type)
        {
            Id = type.Id.ToString();
            Name = type.Name;
            Color = type.Color;
            IsDisplayed = type.IsDisplayed;
        }

        [JsonProperty("event_type_id")]
        public string Id { get; private set; }

        [JsonProperty("name")]
        public string Name { get; private set; }

        [JsonProperty("color")]
        public string Color { get; private set; }

        [JsonProperty("is_displayed_on_mobile")]
        public bool IsDisplayed { get; private set; }
    }
}
