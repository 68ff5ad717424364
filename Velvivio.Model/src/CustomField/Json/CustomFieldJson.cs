/*
 * Target for deserializing a custom field from JSON, with Newtonsoft attributes mapping the
 * snake_case keys onto properties. ToRaw copies every property unchanged into a CustomFieldRaw row
 * for SQLite storage, so the id, type and assignment all stay as strings.
 */
using Newtonsoft.Json;

namespace Velvivio.Model.CustomField.Json
{
    public class CustomFieldJson
    {
        [JsonProperty("custom_field_id")]
        public string Id { get; set; }

        [JsonProperty("name")]
        public string Name { get; set; }

        [JsonProperty("internal_name")]
        public string InternalName { get; set; }

        [JsonProperty("field_type")]
        public string FieldType { get; set; }

        [JsonProperty("assignment")]
        public string Assignment { get; set; }

        /// <summary>
        /// A missing is_highlighted key leaves false, the bool default; the same holds for
        /// is_displayed_on_mobile.
        /// </summary>
        [JsonProperty("is_highlighted")]
        public bool IsHighlighted { get; set; }

        [JsonProperty("is_displayed_on_mobile")]
        public bool IsDisplayedOnMobile { get; set; }

        /// <summary>
        /// Nullable, so a missing or null maximum_length stays null instead of becoming 0.
        /// </summary>
        [JsonProperty("maximum_length")]
        public int? MaximumLength { get; set; }

        /// <summary>
        /// Convert JSON object to raw custom-field object.
        /// </summary>
        /// <returns>Raw custom-field object</returns>
        public Raw.CustomFieldRaw ToRaw()
        {
            var raw = new Raw.CustomFieldRaw
            {
                Id = Id,
                Name = Name,
                InternalName = InternalName,
                FieldType = FieldType,
                Assignment = Assignment,
                IsHighlighted = IsHighlighted,
                IsDisplayedOnMobile = IsDisplayedOnMobile,
                MaximumLength = MaximumLength
            };

            return raw;
        }
    }
}
