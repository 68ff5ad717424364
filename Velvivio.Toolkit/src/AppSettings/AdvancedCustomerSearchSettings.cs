/*
 * Holds six on/off switches for the advanced customer search in Xamarin.Essentials Preferences,
 * one stored key per switch. Each property reads or writes Preferences on every access and caches
 * nothing, so a value set anywhere is seen on the next read. Every switch reads as true until it
 * is first written, so on a fresh install all search criteria are enabled.
 */
using Xamarin.Essentials;

namespace Velvivio.Toolkit.AppSettings
{
   public static class AdvancedCustomerSearchSettings
    {
        /// <summary>
        /// These strings are the names stored on the device. Changing one leaves the old value
        /// behind, and that switch falls back to its default of true.
        /// </summary>
        private const string CustomerSearchAddressEnabledKey = "customer_search_address_enabled";
        private const string CustomerSearchZipCodeEnabledKey = "customer_search_zip_code_enabled";
        private const string CustomerSearchNameEnabledKey = "customer_search_name_enabled";
        private const string CustomerSearchPhoneNumberEnabledKey = "customer_search_phone_number_enabled";
        private const string CustomerSearchCityEnabledKey = "customer_search_city_enabled";
        private const string CustomerSearchSimilarityEnabledKey = "customer_search_similarity_enabled";

        public static bool CustomerSearchAddressEnabled
        {
            // The default true is returned only while nothing is stored under the key. Once false
            // is written, it persists across app restarts.
            get => Preferences.Get(CustomerSearchAddressEnabledKey, true);
            set => Preferences.Set(CustomerSearchAddressEnabledKey, value);
        }

        public static bool CustomerSearchZipCodeEnabled
        {
            get => Preferences.Get(CustomerSearchZipCodeEnabledKey, true);
            set => Preferences.Set(CustomerSearchZipCodeEnabledKey, value);
        }

        public static bool CustomerSearchNameEnabled
        {
            get => Preferences.Get(CustomerSearchNameEnabledKey, true);
            set => Preferences.Set(CustomerSearchNameEnabledKey, value);
        }

        public static bool CustomerSearchPhoneNumberEnabled
        {
            get => Preferences.Get(CustomerSearchPhoneNumberEnabledKey, true);
            set => Preferences.Set(CustomerSearchPhoneNumberEnabledKey, value);
        }

        public static bool CustomerSearchCityEnabled
        {
            get => Preferences.Get(CustomerSearchCityEnabledKey, true);
            set => Preferences.Set(CustomerSearchCityEnabledKey, value);
        }

        public static bool CustomerSearchSimilarityEnabled
        {
            get => Preferences.Get(CustomerSearchSimilarityEnabledKey, true);
            set => Preferences.Set(CustomerSearchSimilarityEnabledKey, value);
        }
    }
}
