/*
 * JSON holder for per-platform version data, mapping the ios and android keys to separate
 * VersionJson objects.
 */
using Newtonsoft.Json;


namespace Velvivio.Model.Version
{
    public class MobileVersionJson
    {
        [JsonProperty("ios")]
        public VersionJson IosVersion { get; set; }

        [JsonProperty("android")]
        public VersionJson AndroidVersion { get; set; }
    }
}
