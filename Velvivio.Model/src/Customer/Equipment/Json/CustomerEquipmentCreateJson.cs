/*
 * Builds the JSON body for creating a customer equipment record. ToJson copies fields from an
 * ICustomerEquipmentInfo, turns ids into strings and fills in defaults for missing text and power.
 * Json.NET then writes the result under snake_case keys.
 */
using Newtonsoft.Json;
using Velvivio.Model.Json;

namespace Velvivio.Model.Customer.Equipment.Json
{
    public class CustomerEquipmentCreateJson
    {
        [JsonProperty("equipment_id")]
        public string Id { get; set; }

        [JsonProperty("client_id")]
        public string ClientId { get; set; }

        /// <summary>
        /// With NullValueHandling.Ignore, a null mark, type, category or energy id leaves its key
        /// out entirely; keys without that setting, such as name or support_phone_country_code, are
        /// still written when null.
        /// </summary>
        [JsonProperty("mark_id", NullValueHandling = NullValueHandling.Ignore)]
        public string MarkId { get; set; }

        [JsonProperty("type_id", NullValueHandling = NullValueHandling.Ignore)]
        public string TypeId { get; set; }

        [JsonProperty("category_id", NullValueHandling = NullValueHandling.Ignore)]
        public string CategoryId { get; set; }

        [JsonProperty("energy_id", NullValueHandling = NullValueHandling.Ignore)]
        public string EnergyId { get; set; }

        [JsonProperty("name")]
        public string Name { get; set; }

        /// <summary>
        /// Nullable in the type, but ToJson always fills it, so a missing power is sent as 0.
        /// </summary>
        [JsonProperty("power")]
        public int? Power { get; set; }

        [JsonProperty("reference")]
        public string Reference { get; set; }

        [JsonProperty("is_installed_by_account")]
        public bool IsInstalledByAccount { get; set; }

        /// <summary>
        /// ToJson always wraps the installation date, even when there is none, so the key is always
        /// present; NullableDecomposedDate decides how a missing date is written.
        /// </summary>
        [JsonProperty("installation_date")]
        public NullableDecomposedDate InstallationDecomposedDate { get; set; }

        [JsonProperty("support_phone")]
        public string SupportPhone { get; set; }

        [JsonProperty("support_phone_country_code")]
        public string SupportPhoneCountryCode { get; set; }

        [JsonProperty("observations")]
        public string Observations { get; set; }

        /// <summary>
        /// Id and ClientId are always converted to strings, while the four optional ids use ?. and
        /// stay null when absent, which drops their keys. Reference, SupportPhone and Observation
        /// fall back to empty strings, and Name and SupportPhoneCountryCode are copied as they are.
        /// </summary>
        public static string ToJson(ICustomerEquipmentInfo equipmentInfo)
        {
            var json = new CustomerEquipmentCreateJson
            {
                Id = equipmentInfo.Id.ToString(),
                ClientId = equipmentInfo.ClientId.ToString(),
                MarkId = equipmentInfo.MarkId?.ToString(),
                TypeId = equipmentInfo.TypeId?.ToString(),
                CategoryId = equipmentInfo.CategoryId?.ToString(),
                EnergyId = equipmentInfo.EnergyId?.ToString(),
                Name = equipmentInfo.Name,
                Power = equipmentInfo.Power ?? 0,
                Reference = equipmentInfo.Reference ?? string.Empty,
                IsInstalledByAccount = equipmentInfo.IsInstalledByAccount,
                InstallationDecomposedDate = new NullableDecomposedDate(equipmentInfo.InstallationDate),
                SupportPhone = equipmentInfo.SupportPhone ?? string.Empty,
                SupportPhoneCountryCode = equipmentInfo.SupportPhoneCountryCode,
                Observations = equipmentInfo.Observation ?? string.Empty,
            };

            return JsonConvert.SerializeObject(json);
        }
    }
}
