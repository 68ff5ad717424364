/*
 * Builds the JSON body for updating a customer equipment record. Unlike the create body, it
 * carries no equipment or client id. Its four reference ids are wrapped in NullableId rather than
 * sent as plain strings. Everything else is defaulted and serialized as in the create body.
 */
using Newtonsoft.Json;
using Velvivio.Model.Json;

namespace Velvivio.Model.Customer.Equipment.Json
{
    public class CustomerEquipmentUpdateJson
    {
        /// <summary>
        /// ToJson always creates a wrapper, even around a null id, so Ignore never drops these keys
        /// in that path; NullableId decides how an empty wrapper is written.
        /// </summary>
        [JsonProperty("mark_id", NullValueHandling = NullValueHandling.Ignore)]
        public NullableId MarkId { get; set; }

        [JsonProperty("type_id", NullValueHandling = NullValueHandling.Ignore)]
        public NullableId TypeId { get; set; }

        [JsonProperty("category_id", NullValueHandling = NullValueHandling.Ignore)]
        public NullableId CategoryId { get; set; }

        [JsonProperty("energy_id", NullValueHandling = NullValueHandling.Ignore)]
        public NullableId EnergyId { get; set; }

        [JsonProperty("name")]
        public string Name { get; set; }

        /// <summary>
        /// Nullable in the type, but ToJson sends 0 whenever the source power is missing.
        /// </summary>
        [JsonProperty("power")]
        public int? Power { get; set; }

        [JsonProperty("reference")]
        public string Reference { get; set; }

        [JsonProperty("is_installed_by_account")]
        public bool IsInstalledByAccount { get; set; }

        [JsonProperty("installation_date")]
        public NullableDecomposedDate InstallationDecomposedDate { get; set; }

        [JsonProperty("support_phone")]
        public string SupportPhone { get; set; }

        [JsonProperty("support_phone_country_code")]
        public string SupportPhoneCountryCode { get; set; }

        [JsonProperty("observations")]
        public string Observations { get; set; }

        /// <summary>
        /// Uses the same defaults as the create body: missing power becomes 0, missing reference,
        /// phone and observation become empty strings, and the installation date is always wrapped.
        /// Name and country code are copied as they are.
        /// </summary>
        public static string ToJson(ICustomerEquipmentInfo equipmentInfo)
        {
            var json = new CustomerEquipmentUpdateJson
            {
                MarkId = new NullableId(equipmentInfo.MarkId),
                TypeId = new NullableId(equipmentInfo.TypeId),
                CategoryId = new NullableId(equipmentInfo.CategoryId),
                EnergyId = new NullableId(equipmentInfo.EnergyId),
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
