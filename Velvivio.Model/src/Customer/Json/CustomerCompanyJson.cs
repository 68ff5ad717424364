/*
 * The outgoing payload for a company customer. ToJson copies an ICustomerInfo into this shape. It
 * rebuilds both addresses as AddressRaw, where Street becomes address and PostalCode becomes zip
 * code. It also encodes civility through CustomerCivilityHelper and takes the PhoneNumber text of
 * each phone object. The company name is sent under the key companyName, while CustomerInfoJson
 * reads company_name. Unlike CustomerRegularJson there is no owner field.
 */
using Newtonsoft.Json;
using Velvivio.Model.Customer.Civility;

namespace Velvivio.Model.Customer.Json
{
    public class CustomerCompanyJson
    {
		[JsonProperty("id")]
		public string Id { get; set; }

		[JsonProperty("companyName")]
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

        /// <summary>
        /// Both addresses and both phone objects are dereferenced with no null checks, so any one
        /// of them being null throws NullReferenceException before anything is serialized.
        /// Newtonsoft's default settings write null strings as JSON null, not omitted.
        /// </summary>
        public static string ToJson(ICustomerInfo customer)
        {
            var interventionAddress = new Velvivio.Model.Raw.AddressRaw
            {
                Address = customer.InterventionAddress.Street,
                ZipCode = customer.InterventionAddress.PostalCode,
                City = customer.InterventionAddress.City,
                CountryCode = customer.InterventionAddress.CountryCode
            };

            var billingAddress = new Velvivio.Model.Raw.AddressRaw
            {
                Address = customer.BillingAddress.Street,
                ZipCode = customer.BillingAddress.PostalCode,
                City = customer.BillingAddress.City,
                CountryCode = customer.BillingAddress.CountryCode
            };

            // The country codes of the phones come straight from the customer, not from the phone
            // objects.
            var json = new CustomerCompanyJson
            {
                Id = customer.Id.ToString(),
                CompanyName = customer.CompanyName,
                CivilityEncoded = CustomerCivilityHelper.AsString(customer.Civility),
                FirstName = customer.FirstName,
                LastName = customer.LastName,
                BillingAddress = billingAddress,
                InterventionAddress = interventionAddress,
                Email = customer.Email,
                HomePhone = customer.HomePhone.PhoneNumber,
                HomePhoneCountryCode = customer.HomePhoneCountryCode,
                MobilePhone = customer.MobilePhone.PhoneNumber,
                MobilePhoneCountryCode = customer.MobilePhoneCountryCode,
                Notes = customer.Notes
            };

            return JsonConvert.SerializeObject(json);
        }
    }
}
