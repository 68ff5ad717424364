using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Xamarin.Essentials;
using Velvivio.Model.Synchronization;
using Velvivio.Model.User;
using Velvivio.Model.User.AuthorizedAction;
using Velvivio.Resource;
using Velvivio.Service;
using Velvivio.Service.Cache.Authentication;
using Velvivio.Service.Developer;
using Velvivio.Service.Messaging.Synchronization;
using Velvivio.Service.Planning.Manager;
using Velvivio.Service.Settings;
using Velvivio.Service.User;
using Velvivio.Toolkit;
using Velvivio.Toolkit.Command;
using Velvivio.Toolkit.Extensions;
using Velvivio.Toolkit.Messaging;
using Velvivio.Toolkit.Planning;
using Velvivio.Toolkit.UserMessage;
using Velvivio.Toolkit.ViewModel;
using Velvivio.ViewModel.Navigation;
using Xamarin.Forms;

namespace Velvivio.ViewModel
{
    /// <summary>
    /// ViewModel of main menu
    /// </summary>
    public class MainMenuViewModel : ViewModelBase
    {
        /// <summary>
        /// Get the Navigation manager
        /// </summary>
        private readonly INavigationManager _navigationManager;

        /// <summary>
        /// Get the cache service for authentication
        /// </summary>
        private readonly IAuthenticationCacheService _authenticationCacheService;

        /// <summary>
        /// Get the user service
        /// </summary>
        private readonly IUserService _userService;

        /// <summary>
        /// Get the settings service
        /// </summary>
        private readonly ISettingsService _settingsService;

        /// <summary>
        /// Get the planning view manager
        /// </summary>
        private readonly IPlanningViewManager _planningViewManager;

        /// <summary>
        /// Get the developer mode manager
        /// </summary>
        private readonly IDeveloperModeManager _developerModeManager;

        /// <summary>
        /// Check if developer mode is enabled
        /// </summary>
        private bool _isDeveloperModeIsEnabled;

        /// <summary>
        /// Check if the user can access customers
        /// </summary>
        private bool _canShowCustomers;

        /// <summary>
        /// The last synchronization Date
        /// </summary>
        private string _lastSynchronizationDate;

        /// <summary>
        /// Status of the last synchronization
        /// </summary>
        private SynchronizationStatusEnum _synchronizationStatus;

        /// <summary>
        /// Get the menu list
        /// </summary>
        public List<MenuItem> MenuList { get; private set; }

        /// <summary>
        /// Get the username of the user
        /// </summary>
        public string? Username { get; private set; }

        /// <summary>
        /// Get the title color
        /// </summary>
        public Color TitleColor =>
            _isDeveloperModeIsEnabled ? Color.FromHex("FFC107") : Color.FromHex("FFFFFF");

        /// <summary>
        /// Get the date of the last synchronization
        /// </summary>
        public string LastSynchronizationDate
        {
            get => _lastSynchronizationDate;
            private set
            {
                _lastSynchronizationDate = value;
                RaisePropertyChanged();
            }
        }

        /// <summary>
        /// Get the image font icon of the synchronization status (i.e. the image of the cloud)
        /// </summary>
        public ImageSource SynchronizationStatus =>
            _synchronizationStatus switch
            {
                SynchronizationStatusEnum.Incomplete => ImageSource.FromResource("Velvivio.Resource.Orange.png", typeof(AppResources)),
                SynchronizationStatusEnum.Success => ImageSource.FromResource("Velvivio.Resource.Green.png", typeof(AppResources)),
                SynchronizationStatusEnum.Error => ImageSource.FromResource("Velvivio.Resource.Red.png", typeof(AppResources)),
                _ => ImageSource.FromResource("Velvivio.Resource.Red.png", typeof(AppResources))
            };

        /// <summary>
        /// Get the command to switch developer mode on / off
        /// </summary>
        public IAsyncCommand ToggleDeveloperModeCommand { get; }

        /// <summary>
        /// Initialize a new instance of <see cref="MainMenuViewModel" />
        /// </summary>
        /// <param name="navigationManager">
        /// The navigation manager
        /// </param>
        /// <param name="userMessageManager">
        /// The user message manager
        /// </param>
        /// <param name="authenticationCacheService">
        /// The authentication Cache Service
        /// </param>
        /// <param name="userService">
        /// The user Service
        /// </param>
        /// <param name="synchronizationMessagingService">
        /// The synchronization messaging service
        /// </param>
        /// <param name="settingsService">
        /// The settings service
        /// </param>
        /// <param name="planningViewManager">
        /// The planning view manager
        /// </param>
        /// <param name="developerModeManager">
        /// Get the developer mode manager
        /// </param>
        public MainMenuViewModel(INavigationManager navigationManager, IUserMessageManager userMessageManager,
            IAuthenticationCacheService authenticationCacheService,
            IUserService userService, ISynchronizationMessagingService synchronizationMessagingService,
            ISettingsService settingsService, IPlanningViewManager planningViewManager, IDeveloperModeManager developerModeManager)
        {
            _navigationManager = navigationManager;
            _authenticationCacheService = authenticationCacheService;
            _userService = userService;
            _settingsService = settingsService;
            _planningViewManager = planningViewManager;
            _developerModeManager = developerModeManager;

            MenuList = new List<MenuItem>();

            // Re-reads the state after toggling so the title color follows what the manager
            // reports, not an assumed inversion.
            ToggleDeveloperModeCommand = new AsyncCommand(async () =>
            {
                await _developerModeManager.Toggle();
                _isDeveloperModeIsEnabled = await _developerModeManager.IsEnabled();
                RaisePropertyChanged(nameof(TitleColor));
            });

            // On logout from elsewhere, dismiss any visible notifier message first, then run the
            // same logout path as the menu entry.
            LogoutMessagingService.BindNotifyLogout(Subscriber, async _ =>
            {
                userMessageManager.Notifier.Dismiss();
                await Logout();
            });

            // Keeps the date and cloud icon current whenever synchronization state changes; the
            // date setter notifies on its own, the status field does not.
            synchronizationMessagingService.BindStateChanged(Subscriber, (_, state) =>
            {
                LastSynchronizationDate = state.GetFormattedDate();
                _synchronizationStatus = state.GetUnifiedStatus();

                RaisePropertyChanged(nameof(SynchronizationStatus));
            });
        }

        /// <summary>
        /// Initialize the <see cref="MainMenuViewModel" />
        /// </summary>
        /// <returns>
        /// An instance of <see cref="Task" />
        /// </returns>
        public async Task Initialize()
        {
            // If the user cannot be loaded, the customers right stays false and Username stays
            // null, so the menu is built without the customers entry.
            var userIdentityOrException = await _userService.GetConnectedUser().RunOnThread();

            if (userIdentityOrException.IsRight)
            {
                _canShowCustomers = userIdentityOrException.R.AuthorizedActions.Contains(UserAuthorizedActionEnum.ShowClientsMobile);
                Username = userIdentityOrException.R.Username;
                RaisePropertyChanged(nameof(Username));
            }

            // The separator sits on Catalogs only when Customers is absent; otherwise Customers
            // carries it, so exactly one separator closes the actions group.
            MenuList = new List<MenuItem>()
                // Home menu items
                .Append(new MenuItem(MenuItemIdentifierEnum.MyPlanning, AppResources.MyPlanning, "fa-home"))
                // Actions menu items
                .Append(new MenuItem(MenuItemIdentifierEnum.MyCalendar, AppResources.MyCalendar, "fa-calendar"),
                    new MenuItem(MenuItemIdentifierEnum.MyActivity, AppResources.MyActivity, "fa-bar-chart"),
                    new MenuItem(MenuItemIdentifierEnum.MyCatalogs, AppResources.MyCatalogs, "fa-book", !_canShowCustomers))
                .AppendIf(_canShowCustomers, new MenuItem(MenuItemIdentifierEnum.MyCustomers, AppResources.MyCustomers, "fa-users", true))
                // Other menu items
                .Append(new MenuItem(MenuItemIdentifierEnum.Settings, AppResources.Settings, "fa-cogs"),
                    new MenuItem(MenuItemIdentifierEnum.Changelog, AppResources.Changelog, "fa-info-circle", true),
                    new MenuItem(MenuItemIdentifierEnum.Logout, AppResources.LogOut, "fa-sign-out"));

            RaisePropertyChanged(nameof(MenuList));

            // Read once here; later changes come through the toggle command.
            _isDeveloperModeIsEnabled = await _developerModeManager.IsEnabled().RunOnThread();
            RaisePropertyChanged(nameof(TitleColor));

            // The state may be null; GetFormattedDate and GetUnifiedStatus are called on it either
            // way.
            var synchronizationStateOrNull = await _settingsService.GetSynchronizationState().RunOnThread();
            LastSynchronizationDate = synchronizationStateOrNull.GetFormattedDate();
            _synchronizationStatus = synchronizationStateOrNull.GetUnifiedStatus();
            RaisePropertyChanged(nameof(SynchronizationStatus));
        }
        
        /// <summary>
        /// Navigate to the click element
        /// </summary>
        /// <param name="menu">
        /// The selected menu
        /// </param>
        public async Task NavigateToMenuSelected(object menu)
        {
            // Closes the flyout before navigating so the chosen page is visible.
            var flyoutPage = await LocatorPage.GetFlyoutPage();
            flyoutPage.IsPresented = false;

            // Throws InvalidCastException if the argument is not a MenuItem; identifiers without a
            // case, such as the customer search filters, do nothing.
            switch (((MenuItem)menu).Identifier)
            {
                case MenuItemIdentifierEnum.MyPlanning:
                    await _navigationManager.ShowHome(true);
                    break;
                case MenuItemIdentifierEnum.MyCalendar:
                    await _navigationManager.ShowCalendar();
                    break;
                case MenuItemIdentifierEnum.MyActivity:
                    await _navigationManager.ShowActivity();
                    break;
                case MenuItemIdentifierEnum.MyCustomers:
                    await _navigationManager.ShowSearchCustomer(ci => _navigationManager.ShowCustomer(ci.Id));
                    break;
                case MenuItemIdentifierEnum.MyCatalogs:
                    await _navigationManager.ShowCatalogs();
                    break;
                case MenuItemIdentifierEnum.Settings:
                    await _navigationManager.ShowSettings();
                    break;
                case MenuItemIdentifierEnum.Changelog:
                    // Shown as a popup without awaiting, so the current page stays underneath.
                    _navigationManager.ShowChangelogPopup(Model.Version.UpdateTypeEnum.NoUpdate);
                    break;
                case MenuItemIdentifierEnum.Logout:
                    await Logout();
                    break;
            }
        }

        /// <summary>
        /// Logout the user
        /// </summary>
        private async Task Logout()
        {
            // Runs on the main thread because it replaces Application.Current.MainPage.
            await Device.InvokeOnMainThreadAsync(async () =>
            {
                // The planning view is reset before the token and identity are cleared, so the
                // next login starts from an undefined view.
                _planningViewManager.CurrentView = PlanningViewEnum.Undefined;
                await _authenticationCacheService.ClearToken().RunOnThread();
                await _authenticationCacheService.ClearUserIdentity().RunOnThread();
                Application.Current.MainPage = LocatorPage.NavigationLoginPage;
            });
        }

        /// <summary>
        /// The subscriber of the messages
        /// </summary>
        private static readonly object Subscriber = new object();
    }
}
