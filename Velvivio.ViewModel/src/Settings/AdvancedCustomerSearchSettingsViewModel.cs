/*
 * Shows six customer-search options as checkable menu rows and writes each row's state back to the
 * static AdvancedCustomerSearchSettings properties. Initialize builds the rows from those
 * properties' current values, so it must run before the list reflects them. A tap goes through
 * OnItemSelected, which flips the row's Checked state. A checkbox change goes through
 * OnItemChecked, which leaves the row as it is. Both end in UpdateSettings, which copies Checked
 * to the setting matching the row's identifier.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using Velvivio.Resource;
using Velvivio.Toolkit.AppSettings;
using Velvivio.Toolkit.ViewModel;

namespace Velvivio.ViewModel.Settings
{
    /// <summary>
    /// The view model of advanced customer search settings
    /// </summary>
    public class AdvancedCustomerSearchSettingsViewModel : ViewModelBase, IAdvancedCustomerSearchSettingsViewModel
    {
        /// <summary>
        /// The list of <see cref="MenuItem">settings</see>
        /// </summary>
        private ObservableCollection<MenuItem> _settings;

        /// <summary>
        /// Initialize a new instance of <see cref="AdvancedCustomerSearchSettingsViewModel"/>
        /// </summary>
        public AdvancedCustomerSearchSettingsViewModel()
        {
            // Empty until Initialize runs, so a binding to Settings never sees null.
            _settings = new ObservableCollection<MenuItem>();
        }

        /// <summary>
        /// Get the list of <see cref="MenuItem">settings</see>
        /// </summary>
        public ObservableCollection<MenuItem> Settings
        {
            get => _settings;
            // Raising the change is what refreshes the view when Initialize swaps in a whole new
            // collection.
            set
            {
                _settings = value;
                RaisePropertyChanged(nameof(Settings));
            }
        }

        /// <summary>
        /// Initialize the <see cref="AdvancedCustomerSearchSettingsViewModel"/>
        /// </summary>
        public void Initialize()
        {
            // Every row has a separator and a checkbox, and its starting Checked value is read
            // from the matching static setting at this moment.
            var settings = new List<MenuItem>
            {
                new(MenuItemIdentifierEnum.CustomerSearchSimilarityEnabled, AppResources.CustomerSearchSimilarityEnabled, 
                    "fa-filter", true, true, AdvancedCustomerSearchSettings.CustomerSearchSimilarityEnabled),
                new(MenuItemIdentifierEnum.CustomerSearchAddressEnabled, AppResources.CustomerSearchAddressEnabled, 
                    "fa-filter", true, true, AdvancedCustomerSearchSettings.CustomerSearchAddressEnabled),
                new(MenuItemIdentifierEnum.CustomerSearchZipCodeEnabled, AppResources.CustomerSearchZipCodeEnabled, 
                    "fa-filter", true, true, AdvancedCustomerSearchSettings.CustomerSearchZipCodeEnabled),
                new(MenuItemIdentifierEnum.CustomerSearchNameEnabled, AppResources.CustomerSearchNameEnabled, 
                    "fa-filter", true, true, AdvancedCustomerSearchSettings.CustomerSearchNameEnabled),
                new(MenuItemIdentifierEnum.CustomerSearchPhoneNumberEnabled, AppResources.CustomerSearchPhoneNumberEnabled, 
                    "fa-filter", true, true, AdvancedCustomerSearchSettings.CustomerSearchPhoneNumberEnabled),
                new(MenuItemIdentifierEnum.CustomerSearchCityEnabled, AppResources.CustomerSearchCityEnabled, 
                    "fa-filter", true, true, AdvancedCustomerSearchSettings.CustomerSearchCityEnabled)
            };

            // Assigned through the property so the view is notified; the rows are built first and
            // then copied into the collection.
            Settings = new ObservableCollection<MenuItem>(settings);
        }

        /// <summary>
        /// Executed when a tap has occured
        /// </summary>
        /// <param name="item">
        /// Item selected
        /// </param>
        public void OnItemSelected(object item)
        {
            // Null or any non-MenuItem argument is ignored.
            if (item is not MenuItem menuItem)
                return;

            // Display a check box
            if (menuItem.HasCheckbox)
            {
                // Checked raises its own change, so the row's checkbox updates as well. For
                // example, a checked Address row becomes unchecked, and
                // CustomerSearchAddressEnabled is then set to false.
                menuItem.Checked = !menuItem.Checked;
            }
            
            // Runs for rows without a checkbox too; it then writes their unchanged Checked value.
            UpdateSettings(menuItem);
        }

        /// <summary>
        /// Executed when a check box checked
        /// </summary>
        /// <param name="item">
        /// Item selected
        /// </param>
        public void OnItemChecked(object item)
        {
            if (item is not MenuItem menuItem)
                return;

            // No toggle here: the row's Checked value is written as it already stands.
            UpdateSettings(menuItem);
        }

        /// <summary>
        /// Update the settings value associated to the identifier
        /// </summary>
        /// <param name="menuItem">
        /// The selected menu item
        /// </param>
        private void UpdateSettings(MenuItem menuItem)
        {
            // Any identifier other than these six leaves all settings unchanged.
            switch (menuItem.Identifier)
            {
                case MenuItemIdentifierEnum.CustomerSearchSimilarityEnabled:
                    AdvancedCustomerSearchSettings.CustomerSearchSimilarityEnabled = menuItem.Checked;
                    break;
                case MenuItemIdentifierEnum.CustomerSearchAddressEnabled:
                    AdvancedCustomerSearchSettings.CustomerSearchAddressEnabled = menuItem.Checked;
                    break;
                case MenuItemIdentifierEnum.CustomerSearchZipCodeEnabled:
                    AdvancedCustomerSearchSettings.CustomerSearchZipCodeEnabled = menuItem.Checked;
                    break;
                case MenuItemIdentifierEnum.CustomerSearchNameEnabled:
                    AdvancedCustomerSearchSettings.CustomerSearchNameEnabled = menuItem.Checked;
                    break;
                case MenuItemIdentifierEnum.CustomerSearchPhoneNumberEnabled:
                    AdvancedCustomerSearchSettings.CustomerSearchPhoneNumberEnabled = menuItem.Checked;
                    break;
                case MenuItemIdentifierEnum.CustomerSearchCityEnabled:
                    AdvancedCustomerSearchSettings.CustomerSearchCityEnabled = menuItem.Checked;
                    break;
            }
        }
    }
}
