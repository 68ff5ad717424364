/*
 * Builds the JSON payload for one part picture: ToJson copies the picture's id as a string and its
 * name, Base64-encodes the raw image bytes into Content, then serializes the object. For example,
 * the bytes {1,2,3} become "AQID"; null bytes make Convert.ToBase64String throw.
 */
using System;
using Newtonsoft.Json;

namespace Velvivio.Model.Part.Json
{
    public class PartPictureJson
    {
        [JsonProperty("id")]
        public string Id { get; set; }

        [JsonProperty("name")]
        public string Name { get; set; }

        [JsonProperty("content")]
        public string Content { get; set; }

        public static string ToJson(IPartPictureInfo pictureInfo, byte[] content)
        {
            return JsonConvert.SerializeObject(new PartPictureJson
            {
                Id = pictureInfo.Id.ToString(),
                Name = pictureInfo.Name,
                Content = Convert.ToBase64String(content)
            });
        }
    }
}
