/*
 * Cached SQLite row for one piece of customer equipment, read from JSON and keyed by its client
 * equipment id. The mark, type, category and energy ids are indexed and match the primary keys of
 * the corresponding lookup rows, so names are resolved by separate lookups.
 */
using Velvivio.Model.Cache;
using Newtonsoft.Json;
using SQLite;

namespace Velvivio.Model.Customer.Raw
{
    public class CustomerEquipmentInfoRaw : SQLiteObject
    {
        [JsonProperty("client_equipment_id"), PrimaryKey, Indexed] 
        public string Id { get; set; }

        [JsonProperty("client_id"), Indexed]
        public string ClientId { get; set; }

        [JsonProperty("mark_id"), Indexed]
        public string MarkId { get; set; }

        [JsonProperty("type_id"), Indexed]
        public string TypeId { get; set; }

        [JsonProperty("category_id"), Indexed]
        public string CategoryId { get; set; }

        [JsonProperty("energy_id"), Indexed]
        public string EnergyId { get; set; }

        [JsonProperty("name")]
        public string Name { get; set; }

        /// <summary>
        /// Nullable so that a missing power value stays distinct from zero.
        /// </summary>
        [JsonProperty("power")]
        public int? Power { get; set; }

        [JsonProperty("reference")]
        public string Reference { get; set; }

        [JsonProperty("is_installed_by_account")]
        public bool IsInstalledByAccount { get; set; }

        /// <summary>
        /// The installation date is split into three nullable parts, so a partial date such as a
        /// year with no month or day can be stored.
        /// </summary>
        [JsonProperty("installation_date_year")]
        public int? InstallationDateYear { get; set; }

        [JsonProperty("installation_date_month")]
        public int? InstallationDateMonth { get; set; }

        [JsonProperty("installation_date_day")]
        public int? InstallationDateDay { get; set; }

        /// <summary>
        /// The support phone is stored as raw text, with its country code in the next field.
        /// </summary>
        [JsonProperty("support_phone")]
        public string SupportPhone { get; set; }

        [JsonProperty("support_phone_country_code")]
        public string SupportPhoneCountryCode { get; set; }

        /// <summary>
        /// The property name is singular while the JSON key is "observations".
        /// </summary>
        [JsonProperty("observations")]
        public string Observation { get; set; }

        [JsonProperty("is_used")]
        public bool IsUsed { get; set; }
    }
}
