/*
 * Holds a platform's latest_version value as an unparsed string.
 */
using Newtonsoft.Json;


namespace Velvivio.Model.Version
{
    public class VersionJson
    {
        [JsonProperty("latest_version")]
        public string LatestVersion { get; set; }
    }
}
