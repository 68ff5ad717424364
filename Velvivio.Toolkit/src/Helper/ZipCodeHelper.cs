using System.Collections.Generic;
using System.Text.RegularExpressions;

namespace Velvivio.Toolkit.Helper
{
    /// <summary>
    /// Checks the form of a postal code for the country of an address, by region code ("fr",
    /// "FR"). Spaces and case in the code are not significant where the country's format has
    /// letters.
    /// </summary>
    public static class ZipCodeHelper
    {
        /// <summary>
        /// Countries without an entry here accept 2 to 10 letters, digits, spaces or hyphens.
        /// </summary>
        private const string DefaultPattern = @"^[A-Z0-9][A-Z0-9 \-]{0,8}[A-Z0-9]$";

        private static readonly IDictionary<string, string> Patterns = new Dictionary<string, string>
        {
            { "ad", @"^AD ?\d{3}$" },
            { "al", @"^\d{4}$" },
            { "at", @"^\d{4}$" },
            { "ba", @"^\d{5}$" },
            { "be", @"^\d{4}$" },
            { "bg", @"^\d{4}$" },
            { "by", @"^\d{6}$" },
            { "ch", @"^\d{4}$" },
            { "cz", @"^\d{3} ?\d{2}$" },
            { "de", @"^\d{5}$" },
            { "dk", @"^\d{4}$" },
            { "ee", @"^\d{5}$" },
            { "es", @"^\d{5}$" },
            { "fi", @"^\d{5}$" },
            { "fo", @"^\d{3}$" },
            { "fr", @"^\d{5}$" },
            { "gb", @"^[A-Z]{1,2}\d[A-Z\d]? ?\d[A-Z]{2}$" },
            { "gi", @"^GX11 ?1AA$" },
            { "gr", @"^\d{3} ?\d{2}$" },
            { "hr", @"^\d{5}$" },
            { "hu", @"^\d{4}$" },
            { "ie", @"^[A-Z]\d[\dW] ?[0-9AC-FHKNPRTV-Y]{4}$" },
            { "is", @"^\d{3}$" },
            { "it", @"^\d{5}$" },
            { "li", @"^\d{4}$" },
            { "lt", @"^(LT-?)?\d{5}$" },
            { "lu", @"^(L-?)?\d{4}$" },
            { "lv", @"^(LV-?)?\d{4}$" },
            { "mc", @"^980\d{2}$" },
            { "md", @"^(MD-?)?\d{4}$" },
            { "me", @"^\d{5}$" },
            { "mk", @"^\d{4}$" },
            { "mt", @"^[A-Z]{3} ?\d{4}$" },
            { "nc", @"^988\d{2}$" },
            { "nl", @"^\d{4} ?[A-Z]{2}$" },
            { "no", @"^\d{4}$" },
            { "pl", @"^\d{2}-\d{3}$" },
            { "pt", @"^\d{4}-\d{3}$" },
            { "ro", @"^\d{6}$" },
            { "rs", @"^\d{5}$" },
            { "ru", @"^\d{6}$" },
            { "se", @"^\d{3} ?\d{2}$" },
            { "si", @"^\d{4}$" },
            { "sk", @"^\d{3} ?\d{2}$" },
            { "sm", @"^4789\d$" },
            { "ua", @"^\d{5}$" },
            { "va", @"^00120$" }
        };

        /// <summary>
        /// False for an empty code. Leading and trailing spaces are ignored.
        /// </summary>
        public static bool IsValidZipCode(string countryCode, string zipCode)
        {
            if (string.IsNullOrWhiteSpace(zipCode))
            {
                return false;
            }

            var region = (countryCode ?? string.Empty).Trim().ToLowerInvariant();
            var pattern = Patterns.TryGetValue(region, out var countryPattern) ? countryPattern : DefaultPattern;

            return Regex.IsMatch(zipCode.Trim().ToUpperInvariant(), pattern);
        }
    }
}
