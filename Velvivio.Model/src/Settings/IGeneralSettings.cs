/*
 * Read-only company settings: identity and contact details, default country code, currency, and
 * the tax name with its list of rates.
 */
using System.Collections.Generic;
using Velvivio.Model.Global;
using Velvivio.Model.Settings.CurrencyType;

namespace Velvivio.Model.Settings
{
    public interface IGeneralSettings
    {
        string CompanyName { get; }
        IAddress Address { get; }
        string Phone { get; }
        string MobilePhone { get; }
        string Fax { get; }
        string Email { get; }
        string Website { get; }

        string DefaultCountryCode { get; }
        CurrencyTypeEnum CurrencyType { get; }

        string TaxName { get; }
        /// <summary>
        /// A list of floats, the same type the invoice item view takes for its tax rates.
        /// </summary>
        IList<float> TaxRates { get; }
    }
}
