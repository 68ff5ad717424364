/*
 * The incoming shape of a customer as read from JSON by Newtonsoft. ToRaw turns it into a
 * CustomerInfoRaw row. Scalar fields are copied as they are. The nested objects (both addresses,
 * the intervention place location and the tenant) are serialized again into JSON text, because the
 * raw row keeps them in string columns.
 */
using Velvivio.Model.Customer;
using Newtonsoft.Json;
using System;

namespace Velvivio.Model.Customer.Json
{
    public class CustomerInfoJson
	{
		[JsonProperty("id")]
		public string Id { get; set; }

		[JsonProperty("external_id")]
		public string ExternalId { get; set; }

		[JsonProperty("owner")]
		public bool Owner { get; set; }

		[JsonProperty("client_type")]
		public string Type { get; set; }

		[JsonProperty("company_name")]
		public string CompanyName { get; set; }

		[JsonProperty("civility")]
		public string CivilityEncoded { get; set; }

		[JsonProperty("firstname")]
		public string FirstName { get; set; }

		[JsonProperty("lastname")]
		public string LastName { get; set; }

		[JsonProperty("billing_address")]
		public Velvivio.Model.Raw.AddressRaw BillingAddress { get; set; }

		[JsonProperty("intervention_address")]
		public Velvivio.Model.Raw.AddressRaw InterventionAddress { get; set; }

        [JsonProperty("intervention_place_location")]
        public Velvivio.Model.Raw.LocationRaw InterventionPlaceLocation { get; set; }

		[JsonProperty("email")]
		public string Email { get; set; }

		[JsonProperty("phone")]
		public string HomePhone { get; set; }

		[JsonProperty("phone_country_code")]
		public string HomePhoneCountryCode { get; set; }

		[JsonProperty("mobile_phone")]
		public string MobilePhone { get; set; }

		[JsonProperty("mobile_phone_country_code")]
		public string MobilePhoneCountryCode { get; set; }

		[JsonProperty("notes")]
		public string Notes { get; set; }

        [JsonProperty("is_blocked")]
        public bool IsBlocked { get; set; }

        [JsonProperty("has_tenants")]
        public bool HasTenants { get; set; }

        /// <summary>
        /// TenantInfoRaw carries only the company name, first and last names, and the two
        /// addresses, with no id.
        /// </summary>
        [JsonProperty("tenant_of")]
        public Raw.TenantInfoRaw TenantOf { get; set; }

        /// <summary>
        /// When a nested object is null, JsonConvert.SerializeObject returns the four-character
        /// text "null", so the raw column holds that string rather than a null. For example, a
        /// customer with no tenant_of gets TenantOf = "null". If is_blocked or has_tenants is
        /// missing from the JSON, it stays false.
        /// </summary>
        public Raw.CustomerInfoRaw ToRaw()
        {
            return new Raw.CustomerInfoRaw
            {
                Id = Id,
                ExternalId = ExternalId,
                Owner = Owner,
                Type = Type,
                CompanyName = CompanyName,
                CivilityEncoded = CivilityEncoded,
                FirstName = FirstName,
                LastName = LastName,
                BillingAddress = JsonConvert.SerializeObject(BillingAddress),
                InterventionAddress = JsonConvert.SerializeObject(InterventionAddress),
                InterventionPlaceLocation = JsonConvert.SerializeObject(InterventionPlaceLocation),
                Email = Email,
                HomePhone = HomePhone,
                HomePhoneCountryCode = HomePhoneCountryCode,
                MobilePhone = MobilePhone,
                MobilePhoneCountryCode = MobilePhoneCountryCode,
                Notes = Notes,
                IsBlocked = IsBlocked,
                HasTenants = HasTenants,
                TenantOf = JsonConvert.SerializeObject(TenantOf)
            };
        }
    }
}
