/*
 * Shows the advanced settings as a menu and writes each change back to the static AdvancedSettings
 * store. Initialize rebuilds the rows, seeding each checkbox row from its stored value, and
 * replaces Settings so the view rebinds. Tapping a row flips its checkbox and then saves it, while
 * OnItemChecked saves the row's current Checked value without flipping it. UpdateSettings maps
 * each row identifier to one setting; the customer-search row navigates instead, and the events
 * row also asks for a cache update when its value really changes.
 */
using Velvivio.Resource;
using Velvivio.Service.Messaging.Cache;
using Velvivio.Toolkit.AppSettings;
using Velvivio.Toolkit.ViewModel;
using Velvivio.ViewModel.Navigation;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Threading.Tasks;

namespace Velvivio.ViewModel.Settings
{
    public class AdvancedSettingsViewModel : ViewModelBase, IAdvancedSettingsViewModel
    {
        #region Private readonly fields

        private readonly INavigationManager _navigationManager;
        private readonly ICacheMessagingService _cacheMessagingService;
        #endregion

        #region Private fields

        private ObservableCollection<MenuItem> _settings;
        #endregion

        #region Constructors

        public AdvancedSettingsViewModel(INavigationManager navigationManager, ICacheMessagingService cacheMessagingService)
        {
            _navigationManager = navigationManager;
            _cacheMessagingService = cacheMessagingService;

            // Starts empty so bindings have a collection before Initialize runs.
            _settings = new ObservableCollection<MenuItem>();
        }

        #endregion

        #region Public properties

        public ObservableCollection<MenuItem> Settings
        {
            get
            {
                return _settings;
            }
            set
            {
                _settings = value;
                RaisePropertyChanged(nameof(Settings));
            }
        }
        #endregion

        #region Public Methods

        public void Initialize()
        {
            // The first row has no checkbox and a fixed false state; the other six mirror their
            // stored AdvancedSettings value at the time of this call.
            var menuItems = new List<MenuItem>
            {
                new MenuItem(MenuItemIdentifierEnum.CustomerSearchSettings, AppResources.DefineCustomerSearch, "fa-user", hasSeparatorAfter: false, hasCheckbox: false, false),
                new MenuItem(MenuItemIdentifierEnum.CatalogFiltersEnabled, AppResources.ShowCatalogFilters, "fa-filter", hasSeparatorAfter: false, hasCheckbox: true, AdvancedSettings.CatalogFiltersEnabled),
                new MenuItem(MenuItemIdentifierEnum.CatalogPictureViewEnabled, AppResources.ShowCatalogPictures, "fa-image", hasSeparatorAfter: false, hasCheckbox: true, AdvancedSettings.CatalogPictureViewEnabled),
                new MenuItem(MenuItemIdentifierEnum.ShowLineDetailsInDocumentsEnabled, AppResources.ShowLineDetailsInDocuments, "fa-list", hasSeparatorAfter: false, hasCheckbox: true, AdvancedSettings.ShowLineDetailsInDocumentsEnabled),
                new MenuItem(MenuItemIdentifierEnum.ShowEndedCalendarInterventionsEnabled, AppResources.ShowEndedCalendarInterventions, "fa-hourglass-end", hasSeparatorAfter: false, hasCheckbox: true, AdvancedSettings.ShowEndedCalendarInterventionsEnabled),
                new MenuItem(MenuItemIdentifierEnum.ShowEventsEnabled, AppResources.ShowEvents, "fa-bell", hasSeparatorAfter: false, hasCheckbox: true, AdvancedSettings.ShowEventsEnabled),
                new MenuItem(MenuItemIdentifierEnum.AlwaysFavorGeolocationData, AppResources.AlwaysFavorGeolocationData, "fa-crosshairs", hasSeparatorAfter: false, hasCheckbox: true, AdvancedSettings.AlwaysFavorGeolocationData)
            };

            // Assigning through the setter raises PropertyChanged for Settings; calling Initialize
            // again builds fresh rows rather than adding to the old ones.
            Settings = new ObservableCollection<MenuItem>(menuItems);
        }

        public async Task OnItemSelected(object item)
        {
            // Anything that is not a MenuItem, null included, is ignored.
            if (!(item is MenuItem menuItem))
            {
                return;
            }

            // Rows without a checkbox keep their state and go straight to UpdateSettings, which is
            // how the customer-search row navigates.
            if (menuItem.HasCheckbox)
            {
                menuItem.Checked = !menuItem.Checked;
            }

            await UpdateSettings(menuItem);
        }

        public async Task OnItemChecked(object item)
        {
            if (!(item is MenuItem menuItem))
            {
                return;
            }

            // No toggle here: the row's Checked value is taken as already set and is saved
            // unchanged.
            await UpdateSettings(menuItem);
        }

        private async Task UpdateSettings(MenuItem menuItem)
        {
            // Identifiers without a case here are ignored.
            switch (menuItem.Identifier)
            {
                case MenuItemIdentifierEnum.CatalogPictureViewEnabled:
                    AdvancedSettings.CatalogPictureViewEnabled = menuItem.Checked;
                    break;
                case MenuItemIdentifierEnum.ShowLineDetailsInDocumentsEnabled:
                    AdvancedSettings.ShowLineDetailsInDocumentsEnabled = menuItem.Checked;
                    break;
                case MenuItemIdentifierEnum.CatalogFiltersEnabled:
                    AdvancedSettings.CatalogFiltersEnabled = menuItem.Checked;
                    break;
                case MenuItemIdentifierEnum.AlwaysFavorGeolocationData:
                    AdvancedSettings.AlwaysFavorGeolocationData = menuItem.Checked;
                    break;
                case MenuItemIdentifierEnum.ShowEndedCalendarInterventionsEnabled:
                    AdvancedSettings.ShowEndedCalendarInterventionsEnabled = menuItem.Checked;
                    break;
                case MenuItemIdentifierEnum.ShowEventsEnabled:
                    // The cache update is sent only on a real change; e.g. stored false with
                    // Checked false writes nothing and sends nothing, so saving the same state
                    // twice triggers at most one refresh.
                    if (AdvancedSettings.ShowEventsEnabled != menuItem.Checked)
                    {
                        AdvancedSettings.ShowEventsEnabled = menuItem.Checked;
                        _cacheMessagingService.OnUpdateCache(this);
                    }

                    break;
                case MenuItemIdentifierEnum.CustomerSearchSettings:
                    // Navigates and saves nothing; this row's Checked state is never read.
                    await _navigationManager.ShowAdvancedCustomerSearchSettings();

                    break;
            }
        }
        #endregion
    }
}
