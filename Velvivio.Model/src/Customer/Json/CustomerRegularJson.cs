/*
 * The outgoing payload built from an ICustomerInfo. Its fields and steps match
 * CustomerCompanyJson, except that it sends owner instead of a company name. Both addresses are
 * rebuilt as AddressRaw from the customer's address objects, civility is encoded by
 * CustomerCivilityHelper, and each phone goes out as its PhoneNumber text next to its country
 * code.
 */
using Newtonsoft.Json;
using Velvivio.Model.Customer.Civility;

namespace Velvivio.Model.Customer.Json
{
    public class CustomerRegularJson
    {
		[JsonProperty("id")]
		public string Id { get; set; }

		/// <summary>
		/// Here Owner is nullable, where CustomerInfoJson uses a plain bool. Under Newtonsoft's
		/// default settings a null value is written as "owner": null and is not left out.
		/// </summary>
		[JsonProperty("owner")]
		public bool? Owner { get; set; }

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
        /// The customer's addresses and phone objects must all be non-null, since each is
        /// dereferenced directly. A null one throws NullReferenceException.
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

            // Id is sent as the text of customer.Id, and no external id or client type is
            // included.
            var json = new CustomerRegularJson
            {
                Id = customer.Id.ToString(),
                Owner = customer.Owner,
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
