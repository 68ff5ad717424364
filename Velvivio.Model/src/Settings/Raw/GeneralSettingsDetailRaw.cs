/*
 * One SQLite row that holds the general settings as text columns. The constructor sets the primary
 * key to "GENERAL_SETTINGS", so writes keyed on it target the same single row. TaxRates holds the
 * rate list serialized as JSON text.
 */
using Velvivio.Model.Cache;
using SQLite;

namespace Velvivio.Model.Settings.Raw
{
    public class GeneralSettingsDetailRaw : SQLiteObject
    {
        public GeneralSettingsDetailRaw()
        {
            Id = "GENERAL_SETTINGS";
        }

        [PrimaryKey]
        public string Id { get; set; }
        public string CompanyName { get; set; }
        public string Address { get; set; }
        public string Zipcode { get; set; }
        public string City { get; set; }
        public string CountryCode { get; set; }
        public string Phone { get; set; }
        public string MobilePhone { get; set; }
        public string Fax { get; set; }
        public string Email { get; set; }
        public string Website { get; set; }
        public string DefaultCountryCode { get; set; }
        public string CurrencyType { get; set; }
        public string TaxName { get; set; }
        public string TaxRates { get; set; }
    }
}
