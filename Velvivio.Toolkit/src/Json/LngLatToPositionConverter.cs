/*
 * Read-only Json.NET converter that reads a two-element JSON array into a Mapsui Forms Position.
 */
using System;
using Mapsui.UI.Forms;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace Velvivio.Toolkit.Json {
    public class LngLatToPositionConverter : JsonConverter {
        public override bool CanConvert(Type objectType) {
            return typeof(Position).IsAssignableFrom(objectType);
        }

        public override bool CanWrite => false;

        public override object ReadJson(JsonReader reader, Type objectType, object existingValue, JsonSerializer serializer) {
            var values = JArray.Load(reader);
            // Elements are swapped because Position takes latitude first: [2.35, 48.85] becomes
            // Position(48.85, 2.35). A non-array token throws in JArray.Load, and fewer than two
            // elements throws on indexing.
            return new Position((double)values[1], (double)values[0]);
        }

        public override void WriteJson(JsonWriter writer, object value, JsonSerializer serializer) {
            throw new NotSupportedException();
        }
    }
}
