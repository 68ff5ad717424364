/*
 * Receives general settings from JSON and converts them to the SQLite row type. Most fields are
 * copied as they are. The tax-rate list, read from the "vat" key, becomes a JSON string because
 * the row stores it in one text column. UpdatedAt is not carried over, since the row has no such
 * column.
 */
using Velvivio.Model.Settings.Raw;
using Newtonsoft.Json;
using System.Collections.Generic;

namespace Velvivio.Model.Settings.Json
{
    public class GeneralSettingsJson
    {
        [JsonProperty("zipcode")]
        public string Zipcode { get;set; }

        [JsonProperty("website")]
        public string Website { get; set; }

        [JsonProperty("vat")]
        public IList<float> TaxRates { get; set; }

        [JsonProperty("phone_number")]
        public string Phone { get; set; }

        [JsonProperty("mobile_phone_number")]
        public string MobilePhone { get; set; }

        [JsonProperty("fax")]
        public string Fax { get; set; }

        [JsonProperty("email")]
        public string Email { get; set; }

        [JsonProperty("company_name")]
        public string CompanyName { get; set; }

        [JsonProperty("city")]
        public string City { get; set; }

        [JsonProperty("country_code")]
        public string CountryCode { get; set; }

        [JsonProperty("address")]
        public string Address { get; set; }

        [JsonProperty("currency_type")]
        public string CurrencyType { get; set; }

        [JsonProperty("default_country_code")]
        public string DefaultCountryCode { get; set; }

        [JsonProperty("tax_name")]
        public string TaxName { get; set; }

        [JsonProperty("updated_at")]
        public string UpdatedAt { get; set; }

        public GeneralSettingsDetailRaw ToRaw()
        {
            // The row's Id stays at its constructor value "GENERAL_SETTINGS".
            return new GeneralSettingsDetailRaw
            {
                Zipcode = Zipcode,
                Website = Website,
                TaxRates = JsonConvert.SerializeObject(TaxRates),
                Phone = Phone,
                MobilePhone = MobilePhone,
                Fax = Fax,
                Email = Email,
                CompanyName = CompanyName,
                City = City,
                CountryCode = CountryCode,
                Address = Address,
                CurrencyType = CurrencyType,
                DefaultCountryCode = DefaultCountryCode,
                TaxName = TaxName,
            };
        }
    }
}
