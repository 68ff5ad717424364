/*
 * Wire shape of one intervention custom field, mapping snake_case keys to properties. It holds no
 * intervention id, which callers attach separately.
 */
using Newtonsoft.Json;

namespace Velvivio.Model.Intervention.CustomField.Json
{
    public class InterventionCustomFieldJson
    {
        [JsonProperty("internal_name")] public string InternalName { get; set; }
        [JsonProperty("name")] public string Name { get; set; }
        [JsonProperty("value")] public string Value { get; set; }
        [JsonProperty("is_displayed_on_mobile")] public bool IsDisplayedOnMobile { get; set; }
    }
}
