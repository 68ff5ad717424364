/*
 * A SQLite row for a cached customer, built on SQLiteObject and filled by CustomerInfoJson.ToRaw.
 * Nested data such as the addresses, the location and the tenant is kept as JSON text in string
 * columns. TenantInfoRaw is the JSON shape of that tenant object.
 */
using System;
using System.ComponentModel.DataAnnotations;

using SQLite;

using Newtonsoft.Json;

using Velvivio.Model.Cache;
using Velvivio.Model.Raw;
using Velvivio.Model.Customer.Raw;

namespace Velvivio.Model.Customer.Raw
{
    public class CustomerInfoRaw : SQLiteObject
    {
        /// <summary>
        /// Id is the primary key, so each customer id maps to at most one row.
        /// </summary>
        [PrimaryKey, Indexed]
        public string Id { get; set; }

        public string ExternalId { get; set; }

        public bool Owner { get; set; }

        /// <summary>
        /// The indexed columns (type, names and phone numbers) speed up queries that filter or sort
        /// on them. The JSON text columns are not indexed.
        /// </summary>
        [Indexed]
        public string Type { get; set; }

        [Indexed]
        public string CompanyName { get; set; }

        public string CivilityEncoded { get; set; }

        [Indexed]
        public string FirstName { get; set; }

        [Indexed]
        public string LastName { get; set; }

        public string BillingAddress { get; set; }

        public string InterventionAddress { get; set; }

        public string InterventionPlaceLocation { get; set; }

        public string Email { get; set; }

        [Indexed]
        public string HomePhone { get; set; }

        public string HomePhoneCountryCode { get; set; }

        [Indexed]
        public string MobilePhone { get; set; }

        public string MobilePhoneCountryCode { get; set; }

        public string Notes { get; set; }

        public bool IsBlocked { get; set; }

        public bool HasTenants { get; set; }

        /// <summary>
        /// Holds the tenant as JSON text, which is "null" when the source had none.
        /// </summary>
        public string TenantOf { get; set; }
    }

    /// <summary>
    /// Plain JSON shape read from tenant_of. It is not a table and holds only names and two
    /// addresses.
    /// </summary>
    public class TenantInfoRaw
    {
		[JsonProperty("company_name")]
		public string CompanyName { get; set; }

		[JsonProperty("firstname")]
		public string FirstName { get; set; }

		[JsonProperty("lastname")]
		public string LastName { get; set; }

		[JsonProperty("billing_address")]
		public AddressRaw BillingAddress { get; set; }

		[JsonProperty("intervention_address")]
		public AddressRaw InterventionAddress { get; set; }
    }
}
