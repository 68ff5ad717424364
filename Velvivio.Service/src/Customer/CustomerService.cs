/*
 * Serves customer records from a local cache backed by a webservice, and runs free-text searches
 * and duplicate checks over the cached raw rows. Reads try the cache first and fall back to the
 * webservice; the webservice answer is converted to a raw row, stored in the cache, then turned
 * into a model. Writes go to the webservice first and reach the cache only when it reports
 * success. Raw rows keep addresses, location and tenant data as JSON strings, which the builder
 * and the search helpers deserialize on each call. Free-text search normalizes the pattern once,
 * then tries zip code, city, phone, name and address matchers in that order, each one switched on
 * or off by an application setting.
 */
using Diacritics.Extensions;
using Velvivio.DataSource.Cache.Customer;
using Velvivio.DataSource.Customer;
using Velvivio.Model.Customer;
using AppSettings = Velvivio.Toolkit.AppSettings;
using Velvivio.Model.Customer.Raw;
using Velvivio.Model.Global;
using Velvivio.Model.Raw;
using Velvivio.Resource;
using Velvivio.Service.Settings;
using Velvivio.Toolkit;
using Velvivio.Toolkit.Extensions;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using System.Threading;
using System.Threading.Tasks;

namespace Velvivio.Service.Customer
{
    /// <inheritdoc cref="ICustomerService" />
    public class CustomerService : ICustomerService
    {
        private readonly ICustomerCache _customerCache;
        private readonly ICustomerRequest _customerRequest;
        private readonly ISettingsService _settingsService;
        /// <summary>
        /// Threshold passed to every IsMatchBySimilarity call in the name and address matchers; it
        /// only takes effect when similarity search is enabled in the settings.
        /// </summary>
        private const double SIMILARITY_MINIMUM_REQUIRED = 0.75;

        /// <summary>
        /// Constructor.
        /// </summary>
        /// <param name="customerCache">Cache to use.</param>
        /// <param name="customerRequest">Request used to reach the webservice.</param>
        /// <param name="settingsService">Service to retrieve settings.</param>
        public CustomerService(ICustomerCache customerCache, ICustomerRequest customerRequest,
            ISettingsService settingsService)
        {
            _customerCache = customerCache;
            _customerRequest = customerRequest;
            _settingsService = settingsService;
        }

        #region ICustomerService implementation

        /// <inheritdoc />
        public async Task<IEither<string, ICustomerInfo>> Get(Guid customerId)
        {
            // First, try to get the customer informations from the cache.
            var customerInfo = await _customerCache.Get(customerId, BuildCustomerInfo)
                .ConfigureAwait(continueOnCapturedContext: false);

            // If the customer information were found, return it.
            if (customerInfo != null)
            {
                // A cache hit returns at once, so the settings service and the webservice are not
                // called at all.
                return Either.Right<string, ICustomerInfo>(customerInfo);
            }

            // Otherwise, retrieve the customer informations from the webservice.
            var serverUri = await _settingsService.GetServerUri().ConfigureAwait(continueOnCapturedContext: false);
            // Any error text carried in the left side of this result is not passed on; a failed
            // request always yields the generic missing-customer message.
            var result = await _customerRequest.Get(serverUri, customerId)
                .ConfigureAwait(continueOnCapturedContext: false);

            // Process the result.
            if (result.IsRight)
            {
                // The webservice model is converted to the raw row shape before caching, so cached
                // and freshly fetched customers go through the same BuildCustomerInfo path.
                var customerRaw = result.R.ToRaw();

                // Stored before building the model, so the next Get for this id is served by the
                // cache hit branch above.
                await _customerCache.Insert(customerRaw)
                    .ConfigureAwait(continueOnCapturedContext: false);

                return Either.Right<string, ICustomerInfo>(BuildCustomerInfo(customerRaw));
            }

            return Either.Left<string, ICustomerInfo>(AppResources.CustomerNotExist);
        }

        /// <inheritdoc />
        public async Task<Tuple<string, int, List<ICustomerInfo>>> Search(string search, int skipCount, int takeCount,
            CancellationTokenSource cancellationTokenSource)
        {
            // A null or empty pattern skips filtering entirely; a pattern of only spaces is not
            // empty here and goes on to the filtering path.
            if (string.IsNullOrEmpty(search))
            {
                // No search pattern, then only order the customers by last name.
                Expression<Func<CustomerInfoRaw, string>> filterField = (c => c.LastName);
                // Passed as an expression rather than a delegate, unlike the filtered branch
                // below, and the page is taken with skipCount and takeCount after ordering by last
                // name.
                return await _customerCache.Select(filterField, skipCount, takeCount, BuildCustomerInfo,
                        cancellationTokenSource)
                    .ConfigureAwait(continueOnCapturedContext: false);
            }

            // With a search pattern, filter the customers and order them by last name.
            Func<CustomerInfoRaw, bool> filterFunction = (c => InternalSearch(c, search));
            // The search text itself is also handed to the cache alongside the filter and the
            // ordering, and the matching runs in InternalSearch(CustomerInfoRaw, string) for each
            // cached row.
            Func<CustomerInfoRaw, string> orderField = (c => c.LastName);
            return await _customerCache.Select(search, filterFunction, orderField, skipCount, takeCount,
                    BuildCustomerInfo, cancellationTokenSource)
                .ConfigureAwait(continueOnCapturedContext: false);
        }

        /// <inheritdoc />
        public async Task<bool> IsExist(ICustomerInfo customerInfo)
        {
            // Uses the ICustomerInfo overload of InternalSearch, so a match means another cached
            // customer with the same name or company name, billing zip code and city.
            return await _customerCache
                .IsExist(x => InternalSearch(x, customerInfo))
                .ConfigureAwait(continueOnCapturedContext: false);
        }

        /// <inheritdoc />
        public async Task<bool> New(ICustomerInfo customerInfo)
        {
            // Each write resolves the server URI again, so a change in settings is picked up by
            // the next call.
            var serverUri = await _settingsService.GetServerUri().ConfigureAwait(continueOnCapturedContext: false);

            var result = await _customerRequest.New(serverUri, customerInfo)
                .ConfigureAwait(continueOnCapturedContext: false);

            if (result)
            {
                // The cache is only written after the webservice accepts the new customer; on a
                // false result the cache stays unchanged and false is returned.
                await _customerCache.Insert(customerInfo.ToRaw())
                    .ConfigureAwait(continueOnCapturedContext: false);
            }

            return result;
        }

        /// <inheritdoc />
        public async Task<bool> Update(ICustomerInfo customerInfo)
        {
            var serverUri = await _settingsService.GetServerUri().ConfigureAwait(continueOnCapturedContext: false);

            // Update follows the same order as New: remote call first, then the cache entry is
            // inserted again from the submitted model.
            var result = await _customerRequest.Update(serverUri, customerInfo)
                .ConfigureAwait(continueOnCapturedContext: false);

            if (result)
            {
                await _customerCache.Insert(customerInfo.ToRaw())
                    .ConfigureAwait(continueOnCapturedContext: false);
            }

            return result;
        }

        /// <inheritdoc />
        public async Task<bool> UpdateInterventionPlaceLocation(ICustomerInfo customerInfo)
        {
            var serverUri = await _settingsService.GetServerUri().ConfigureAwait(continueOnCapturedContext: false);

            // This await is the only one in the class without ConfigureAwait(false), so its
            // continuation resumes on the captured context if there is one.
            var result = await _customerRequest.UpdateInterventionPlaceLocation(serverUri, customerInfo);

            if (result)
            {
                await _customerCache.Insert(customerInfo.ToRaw())
                    .ConfigureAwait(continueOnCapturedContext: false);
            }

            return result;
        }

        #endregion ICustomerService implementation

        #region Helpers

        /// <summary>
        /// Internal search helper.
        /// </summary>
        /// <param name="customerInfoRaw">Items to search in.</param>
        /// <param name="customerInfo">Item to search.</param>
        /// <returns>True if the item is matching the searched value.</returns>
        private bool InternalSearch(CustomerInfoRaw customerInfoRaw, ICustomerInfo customerInfo)
        {
            // A row with the same id as the candidate is rejected first, so an existing customer
            // being edited is never reported as a duplicate of itself.
            if (customerInfoRaw.Id.TryEquals(customerInfo.Id.ToString(), StringComparison.OrdinalIgnoreCase))
            {
                return false;
            }

            // Company customers are compared by company name and all other types by last name;
            // only the raw side is trimmed, and the comparison ignores case.
            if (customerInfoRaw.Type == "company")
            {
                if (!customerInfoRaw.CompanyName.TryTrim().TryEquals(customerInfo.CompanyName, StringComparison.OrdinalIgnoreCase))
                {
                    return false;
                }
            }
            else
            {
                if (!customerInfoRaw.LastName.TryTrim().TryEquals(customerInfo.LastName, StringComparison.OrdinalIgnoreCase))
                {
                    return false;
                }
            }

            // A cached row without a billing address can never count as a duplicate, because the
            // zip code and city check below needs it.
            if (customerInfoRaw.BillingAddress == null)
            {
                return false;
            }

            var addressRaw = JsonConvert.DeserializeObject<AddressRaw>(customerInfoRaw.BillingAddress);
            IAddress address = customerInfo.BillingAddress;
            // Both the billing zip code and the city must match, so a same-named customer in
            // another city is not a duplicate.
            if (!addressRaw.ZipCode.TryTrim().TryEquals(address.PostalCode, StringComparison.OrdinalIgnoreCase) ||
                !addressRaw.City.TryTrim().TryEquals(address.City, StringComparison.OrdinalIgnoreCase))
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// Search customers with the given search pattern.
        /// </summary>
        /// <param name="customerInfo">Customer to search in.</param>
        /// <param name="search">Pattern to search.</param>
        /// <returns>True if the information were found, false otherwise.</returns>
        private static bool InternalSearch(CustomerInfoRaw customerInfo, string search)
        {
            // The pattern is normalized once here; for example "  Éco " becomes "eco", and every
            // matcher below receives this form.
            search = search.TryTrim().ToLowerInvariant().RemoveDiacritics();

            // Both addresses are deserialized once per row and shared by the zip code, city and
            // address matchers instead of each parsing them again.
            AddressRaw interventionAddressInfo = JsonConvert.DeserializeObject<AddressRaw>(customerInfo.InterventionAddress);
            AddressRaw billingAddressInfo = JsonConvert.DeserializeObject<AddressRaw>(customerInfo.BillingAddress);

            // Zip codes
            if (AppSettings.AdvancedCustomerSearchSettings.CustomerSearchZipCodeEnabled)
            {
                // The matchers run in a fixed order and the first one that matches returns true,
                // so later and costlier checks such as similarity are skipped for rows already
                // matched.
                if (IsMatchByZipCode(interventionAddressInfo, billingAddressInfo, search))
                {
                    return true;
                }
            }

            // Cities
            if (AppSettings.AdvancedCustomerSearchSettings.CustomerSearchCityEnabled)
            {
                if (IsMatchByCity(interventionAddressInfo, billingAddressInfo, search))
                {
                    return true;
                }
            }

            // Phone numbers
            if (AppSettings.AdvancedCustomerSearchSettings.CustomerSearchPhoneNumberEnabled)
            {
                if (IsMatchByPhone(customerInfo, search))
                {
                    return true;
                }
            }

            // Name
            if (AppSettings.AdvancedCustomerSearchSettings.CustomerSearchNameEnabled)
            {
                if (IsMatchByName(customerInfo, search))
                {
                    return true;
                }
            }

            // Addresses
            if (AppSettings.AdvancedCustomerSearchSettings.CustomerSearchAddressEnabled)
            {
                if (IsMatchByAdress(interventionAddressInfo, billingAddressInfo, search))
                {
                    return true;
                }
            }

            // Reached when no enabled matcher matched, and also whenever all five search settings
            // are disabled.
            return false;
        }

        /// <summary>
        /// Builds <see cref="ICustomerInfo" /> from a <see cref="CustomerInfoRaw" />.
        /// </summary>
        /// <param name="customerInfo">Raw object to build from.</param>
        /// <returns><see cref="ICustomerInfo" /> object built.</returns>
        private ICustomerInfo BuildCustomerInfo(CustomerInfoRaw customerInfo)
        {
            // Build the addresses.
            var interventionAddressInfo =
                JsonConvert.DeserializeObject<AddressRaw>(customerInfo.InterventionAddress);
            // Each JSON column is deserialized independently, and the Address, Location and
            // TenantInfo FromRaw methods receive whatever the deserializer returns for that
            // column.
            var billingAddressInfo = JsonConvert.DeserializeObject<AddressRaw>(customerInfo.BillingAddress);

            IAddress interventionAddress = Model.Global.Address.FromRaw(interventionAddressInfo);
            IAddress billingAddress = Model.Global.Address.FromRaw(billingAddressInfo);

            // Build the location.
            var locationRaw = JsonConvert.DeserializeObject<LocationRaw>(customerInfo.InterventionPlaceLocation);
            ILocation interventionPlaceLocation = Model.Global.Location.FromRaw(locationRaw);

            // Guid.Parse throws a FormatException when the stored id is not a valid GUID, so one
            // malformed row makes building that customer fail.
            var customerId = Guid.Parse(customerInfo.Id);
            var type = Model.Customer.Type.CustomerTypeHelper.ToEnum(customerInfo.Type);
            var civility = Model.Customer.Civility.CustomerCivilityHelper.ToEnum(customerInfo.CivilityEncoded);
            var mobilePhoneNumber = new Model.Phone.MobilePhoneNumber(customerInfo.MobilePhone);
            var homePhoneNumber = new Model.Phone.HomePhoneNumber(customerInfo.HomePhone);
            var tenantInfoRaw = JsonConvert.DeserializeObject<TenantInfoRaw>(customerInfo.TenantOf);
            ITenantInfo tenantUserInfo = Model.Customer.TenantInfo.FromRaw(tenantInfoRaw);

            // The external id, company name and both names are trimmed on the way out, matching
            // the trimmed comparisons used by the duplicate check.
            return new CustomerInfo(customerId, customerInfo.ExternalId.TryTrim(), type, customerInfo.CompanyName.TryTrim(),
                customerInfo.Owner, civility, customerInfo.FirstName.TryTrim(), customerInfo.LastName.TryTrim(),
                customerInfo.Email, customerInfo.Notes, customerInfo.IsBlocked, mobilePhoneNumber, customerInfo.MobilePhoneCountryCode,
                homePhoneNumber, customerInfo.HomePhoneCountryCode, interventionAddress, billingAddress, interventionPlaceLocation, customerInfo.HasTenants, tenantUserInfo);
        }

        /// <summary>
        /// Plain ordinal substring match on the trimmed zip codes, for example a pattern "750"
        /// matches the zip code "75011"; a missing address or zip code becomes an empty string,
        /// which never contains a non-empty pattern.
        /// </summary>
        private static bool IsMatchByZipCode(AddressRaw interventionAddr, AddressRaw billingAddr, string search)
        {
            var trimmedSearch = search.TryTrim();
            var interventionAddrZipCode = interventionAddr?.ZipCode?.TryTrim() ?? string.Empty;
            var billingAddrZipCode = billingAddr?.ZipCode?.TryTrim() ?? string.Empty;
            return interventionAddrZipCode.Contains(trimmedSearch) || billingAddrZipCode.Contains(trimmedSearch);
        }

        private static bool IsMatchByCity(AddressRaw interventionAddr, AddressRaw billingAddr, string search)
        {
            // Cities are trimmed and stripped of diacritics so they line up with the already
            // normalized pattern; case is ignored by the comparison, and CleanupSpaces is applied
            // to both sides before it.
            var trimmedSearch = search.CleanupSpaces();
            var interventionAddrCity = interventionAddr?.City?.TryTrim().RemoveDiacritics() ?? string.Empty;
            var billingAddrCity = billingAddr?.City?.TryTrim().RemoveDiacritics() ?? string.Empty;
            return interventionAddrCity.CleanupSpaces().Contains(trimmedSearch, StringComparison.InvariantCultureIgnoreCase) || 
                billingAddrCity.CleanupSpaces().Contains(trimmedSearch, StringComparison.InvariantCultureIgnoreCase);
        }

        private static bool IsMatchByPhone(CustomerInfoRaw customerInfo, string search)
        {
            // Both the pattern and each stored number go through CleanPhoneNumber, so the same
            // cleanup applies on both sides before comparing.
            var cleanSearchPhone = search.CleanPhoneNumber();
            var cleanHomePhone = (customerInfo.HomePhone?.TryTrim() ?? string.Empty).CleanPhoneNumber();
            var cleanMobilePhone = (customerInfo.MobilePhone?.TryTrim() ?? string.Empty).CleanPhoneNumber();
            // A number matches when the pattern is its beginning or its end, so both a typed
            // prefix and the last digits of a number find the customer; a pattern in the middle of
            // a number does not match.
            return cleanHomePhone.StartsWith(cleanSearchPhone, StringComparison.InvariantCultureIgnoreCase) || 
                cleanHomePhone.EndsWith(cleanSearchPhone, StringComparison.InvariantCultureIgnoreCase) ||
                cleanMobilePhone.StartsWith(cleanSearchPhone, StringComparison.InvariantCultureIgnoreCase) || 
                cleanMobilePhone.EndsWith(cleanSearchPhone, StringComparison.InvariantCultureIgnoreCase);
        }

        private static bool IsMatchByName(CustomerInfoRaw customerInfo, string search)
        {
            // The civility label is lowercased but not stripped of diacritics, unlike the names
            // below, so a pattern that has lost its accents only matches labels that had none.
            var civility = Model.Customer.Civility.CustomerCivilityHelper.ToEnum(customerInfo.CivilityEncoded).GetFriendlyName().ToLowerInvariant();
            var lastName = customerInfo.LastName.IsNullOrEmpty() ? string.Empty : customerInfo.LastName.TryTrim().ToLowerInvariant().RemoveDiacritics();
            var firstName = customerInfo.FirstName.IsNullOrEmpty() ? string.Empty : customerInfo.FirstName.TryTrim().ToLowerInvariant().RemoveDiacritics();
            // Company name only takes part for rows whose type is "company"; for other rows it
            // stays empty and the company checks below fail.
            var company = customerInfo.Type == "company" ? customerInfo.CompanyName.TryTrim().ToLowerInvariant().RemoveDiacritics() : string.Empty;
            // For last name "Abc" and first name "Def" this gives "abc def", and the civility form
            // puts the lowercased civility label in front; Trim removes the leftover space when a
            // part is empty.
            var fullName = (lastName + " " + firstName).Trim();  // Name [+ First name]
            var fullNameWithCivility = (civility + " " + fullName).Trim();  // [Civility] [+ Name [+ First name]]

            // Matching the given search pattern with the last name or the first name from the beginning.
            if (lastName.StartsWith(search, StringComparison.InvariantCulture) || 
            firstName.StartsWith(search, StringComparison.InvariantCulture) ||
                company.StartsWith(search, StringComparison.InvariantCulture) ||
                fullName.StartsWith(search, StringComparison.InvariantCulture) ||
                fullNameWithCivility.StartsWith(search, StringComparison.InvariantCulture)) 
            {
                // Prefix checks use a culture-sensitive, case-sensitive comparison, which works
                // here because every compared value and the pattern are lowercased already.
                return true;
            }

            // When similarity is disabled the name matcher is prefix-only.
            if (!AppSettings.AdvancedCustomerSearchSettings.CustomerSearchSimilarityEnabled)
            {
                return false;
            }

            // Otherwise, match the names by similarity with the search pattern.
            if (lastName.IsMatchBySimilarity(search, SIMILARITY_MINIMUM_REQUIRED) 
                || firstName.IsMatchBySimilarity(search, SIMILARITY_MINIMUM_REQUIRED) 
                || (lastName != fullName && fullName.IsMatchBySimilarity(search, SIMILARITY_MINIMUM_REQUIRED))
                || (fullName != fullNameWithCivility && fullNameWithCivility.IsMatchBySimilarity(search, SIMILARITY_MINIMUM_REQUIRED)))
            {
                return true;
            }

            // Rows with no company name have nothing left to compare, so they stop here.
            if (company.IsNullOrEmpty())
            {
                return false;
            }
            
            // Each word of the company name is scored on its own as well as the whole name, so a
            // pattern close to one word of a multi-word name can still match.
            return (company.Split().Any(cn => cn.IsMatchBySimilarity(search, SIMILARITY_MINIMUM_REQUIRED)) || company.IsMatchBySimilarity(search, SIMILARITY_MINIMUM_REQUIRED));
        }

        private static bool IsMatchByAdress(AddressRaw interventionAddr, AddressRaw billingAddr, string search)
        {
            // Containment ignores case and compares the address lines after trimming and diacritic
            // removal, so "rue" found inside a street name is enough for a match.
            var trimmedSearch = search.CleanupSpaces();
            var interventionAddrAddress = (interventionAddr?.Address?.TryTrim() ?? string.Empty).RemoveDiacritics();
            var billingAddrAddress = (billingAddr?.Address?.TryTrim() ?? string.Empty).RemoveDiacritics();
            if (interventionAddrAddress.Contains(trimmedSearch, StringComparison.InvariantCultureIgnoreCase) || 
                billingAddrAddress.Contains(trimmedSearch, StringComparison.InvariantCultureIgnoreCase))
            {
                return true;
            }

            if (!AppSettings.AdvancedCustomerSearchSettings.CustomerSearchSimilarityEnabled)
            {
                return false;
            }

            // Similarity is the fallback, and the billing address is only scored when it differs
            // from the intervention address, so identical addresses are scored once.
            return interventionAddrAddress.IsMatchBySimilarity(trimmedSearch, SIMILARITY_MINIMUM_REQUIRED) || 
                (interventionAddrAddress != billingAddrAddress && billingAddrAddress.IsMatchBySimilarity(trimmedSearch, SIMILARITY_MINIMUM_REQUIRED));
        }

        #endregion Helpers
    }
}
