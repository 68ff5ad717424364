/*
 * Immutable snapshot of company-wide settings: contact details, address, default country, currency
 * and tax setup. The constructor fixes every value. TaxRates keeps the list reference it was given
 * rather than a copy, so later changes made to that list by its owner show through here.
 */
using Velvivio.Model.Global;
using Velvivio.Model.Settings.CurrencyType;
using System.Collections.Generic;

namespace Velvivio.Model.Settings
{
    public class GeneralSettings : IGeneralSettings
    {
        public GeneralSettings(
            string companyName,
            IAddress address,
            string phone,
            string mobilePhone,
            string fax,
            string email,
            string website,
            string defaultCountryCode,
            CurrencyTypeEnum currencyType,
            string taxName,
            IList<float> taxRates)
        {
            CompanyName = companyName;
            Address = address;
            Phone = phone;
            MobilePhone = mobilePhone;
            Fax = fax;
            Email = email;
            Website = website;
            DefaultCountryCode = defaultCountryCode;
            CurrencyType = currencyType;
            TaxName = taxName;
            TaxRates = taxRates;
        }

        public string CompanyName { get; }
        public IAddress Address { get; }
        public string Phone { get; }
        public string MobilePhone { get; }
        public string Fax { get; }
        public string Email { get; }
        public string Website { get; }
        public string DefaultCountryCode { get; }
        public CurrencyTypeEnum CurrencyType { get; }
        public string TaxName { get; }
        public IList<float> TaxRates { get; }
    }
}
