/*
 * Read-only Json.NET converter that turns a four-number JSON array into a Mapsui MRect. The
 * numbers go to the MRect constructor in array order.
 */
using System;
using Mapsui;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace Velvivio.Toolkit.Json {
    public class BboxToMRectConverter : JsonConverter {
         public override bool CanConvert(Type objectType) {
            return typeof(MRect).IsAssignableFrom(objectType);
        }

        public override bool CanWrite => false;

        public override object ReadJson(JsonReader reader, Type objectType, object existingValue, JsonSerializer serializer) {
            // Any token other than an array start yields null.
            if (reader.TokenType != JsonToken.StartArray) {
                return null;
            }

            var values = JArray.Load(reader);
            // An array of another length, such as [1, 2, 3], also yields null.
            if (values.Count != 4) {
                return null;
            }

            // Each cast throws if its element cannot be converted to double.
            return new MRect((double)values[0], (double)values[1], (double)values[2], (double)values[3]);
        }

        public override void WriteJson(JsonWriter writer, object value, JsonSerializer serializer) {
            throw new NotSupportedException();
        }
    }
}
