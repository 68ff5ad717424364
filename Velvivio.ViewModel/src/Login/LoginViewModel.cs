/*
 * Drives the login screen by loading the saved server type, developer mode flag and cached
 * credentials, then signing in at once when both a username and a password are cached. Otherwise
 * it waits for LoginCommand. Login chooses the server type, builds an email or username identity,
 * authenticates and checks access with the returned token. On success it replays queued network
 * requests, refreshes and vacuums the caches, sets the connected user and replaces the main page
 * with a new flyout page. IsAuthenticationRunning starts true so the screen stays busy until Load
 * settles, and it gates ToggleDeveloperModeCommand; failures surface through IsError, Error and
 * Status. Register and ShowUpdate push pages taken from the resolver onto the login navigation
 * page.
 */
using System;
using System.Threading.Tasks;
using Velvivio.Model.Authentication;
using Velvivio.Model.Settings;
using Velvivio.Model.Version;
using Velvivio.Model.View;
using Velvivio.Model.View.Popup;
using Velvivio.Resource;
using Velvivio.Service;
using Velvivio.Service.Cache;
using Velvivio.Service.Cache.Authentication;
using Velvivio.Service.Cache.Network;
using Velvivio.Service.Dependency;
using Velvivio.Service.Developer;
using Velvivio.Service.Authentication;
using Velvivio.Service.Settings;
using Velvivio.Service.User;
using Velvivio.Toolkit.Command;
using Velvivio.Toolkit.Extensions;
using Velvivio.Toolkit.Helper;
using Velvivio.Toolkit.UserMessage;
using Velvivio.Toolkit.ViewModel;
using Xamarin.Forms;

namespace Velvivio.ViewModel.Login
{
    public class LoginViewModel : ViewModelBase, ILoginViewModel
    {
        /// <summary>
        /// On iOS, outside developer mode, signing in with this name forces the Prod server.
        /// </summary>
        private const string IOS_CHECKING_USERNAME = "cdemo";

        private readonly IAuthenticationCacheService _authenticationCacheService;
        private readonly IAuthenticationService _authenticationService;
        private readonly ISettingsService _settingsService;
        private readonly IUserService _userService;
        private readonly INetworkRequestCacheService _networkRequestCacheService;
        private readonly IUserMessageManager _userMessageManager;
        private readonly ICacheManagerService _cacheManagerService;
        private readonly IDeveloperModeManager _developerModeManager;
        private readonly IResolverService _resolverService;

        private string _username;

        private string _password;

        /// <summary>
        /// Starts true so the screen is busy while Load reads the cache and may log in
        /// automatically.
        /// </summary>
        private bool _isAuthenticationRunning = true;

        private bool _isError;

        private bool _isDeveloperMode;

        private int _serverTypeSelectedIndex;

        private string _error;

        private string _status;

        public LoginViewModel(
            IAuthenticationCacheService authenticationCacheService,
            IAuthenticationService authenticationService,
            ISettingsService settingsService,
            IUserService userService,
            INetworkRequestCacheService networkRequestCacheService,
            IUserMessageManager userMessageManager,
            ICacheManagerService cacheManagerService,
            IDeveloperModeManager developerModeManager,
            IResolverService resolverService)
        {
            _authenticationCacheService = authenticationCacheService;
            _authenticationService = authenticationService;
            _settingsService = settingsService;
            _userService = userService;
            _networkRequestCacheService = networkRequestCacheService;
            _userMessageManager = userMessageManager;
            _cacheManagerService = cacheManagerService;
            _developerModeManager = developerModeManager;
            _resolverService = resolverService;

            _username = string.Empty;
            _password = string.Empty;
            _error = string.Empty;
            _status = string.Empty;
            // Prod is preselected. The picker only matters in developer mode (see GetServerType).
            _serverTypeSelectedIndex = ServerTypeHelper.GetIndex(ServerTypeEnum.Prod);

            ClickCommand = new AsyncCommand(Register);
            LoginCommand = new AsyncCommand(Login);
            // After toggling, the state is read back from the manager instead of flipping the
            // local flag; the command can run only while no authentication is in progress.
            ToggleDeveloperModeCommand = new AsyncCommand(async () =>
            {
                await _developerModeManager.Toggle();
                IsDeveloperMode = await _developerModeManager.IsEnabled();
            }, () => !IsAuthenticationRunning);
        }

        public IAsyncCommand LoginCommand { get; }

        public IAsyncCommand ToggleDeveloperModeCommand { get; }

        public IAsyncCommand ClickCommand { get; }

        public string Username
        {
            get => _username;
            set
            {
                _username = value;
                RaisePropertyChanged();
            }
        }

        public string Password
        {
            get => _password;
            set
            {
                _password = value;
                RaisePropertyChanged();
            }
        }

        public string Status
        {
            get => _status;
            set
            {
                _status = value;
                RaisePropertyChanged();
            }
        }

        public bool IsAuthenticationRunning
        {
            get => _isAuthenticationRunning;
            private set
            {
                _isAuthenticationRunning = value;
                RaisePropertyChanged();
                // Re-evaluates the toggle command's CanExecute, which depends on this flag.
                ToggleDeveloperModeCommand?.ChangeCanExecute();
            }
        }

        public bool IsError
        {
            get => _isError;
            private set
            {
                _isError = value;
                RaisePropertyChanged();
            }
        }

        public string Error
        {
            get => _error;
            private set
            {
                _error = value;
                RaisePropertyChanged();
            }
        }

        public bool IsDeveloperMode
        {
            get => _isDeveloperMode;
            private set
            {
                _isDeveloperMode = value;
                RaisePropertyChanged();
            }
        }

        public int ServerTypeSelectedIndex
        {
            get => _serverTypeSelectedIndex;
            set
            {
                // Indexes past the end or below 0 fall back to 0. With 3 types, 5 and -1 become 0
                // and 2 is kept.
                _serverTypeSelectedIndex = value > ServerTypeHelper.Types.Count - 1 || value < 0 ? 0 : value;
                RaisePropertyChanged();
            }
        }

        public async Task Load()
        {
            var serverType = await _settingsService.GetServerType().RunOnThread();
            // IndexOf gives -1 when the saved type's friendly name is not among Types, and the
            // setter then turns -1 into 0.
            ServerTypeSelectedIndex = ServerTypeHelper.Types.IndexOf(serverType.GetFriendlyName());
            IsDeveloperMode = await _developerModeManager.IsEnabled().RunOnThread();

            var userIdentity = await _authenticationCacheService.GetUserIdentity().RunOnThread();

            // The cached email is preferred; the stored username is used only when the email is
            // empty.
            Username = userIdentity.Email.IsNullOrEmpty() ? userIdentity.Username : userIdentity.Email;
            Password = userIdentity.Password;

            // Automatic login only happens when both values are cached; otherwise the busy state
            // is released so the user can type.
            if (!_username.IsNullOrEmpty() && !_password.IsNullOrEmpty())
            {
                await Login();
            }
            else
            {
                IsAuthenticationRunning = false;
            }
        }

        public async Task ShowUpdate(UpdateTypeEnum type)
        {
            // When the resolver yields no popup, nothing is shown.
            var changelogPopup = _resolverService.Get<IChangelogPopup>();

            if (changelogPopup == null)
            {
                return;
            }

            changelogPopup.Initialize(type, true);
            var page = (Page)changelogPopup;
            // Hides the back button so the popup cannot be left through navigation.
            NavigationPage.SetHasBackButton(page, false);
            await Device.InvokeOnMainThreadAsync(() => LocatorPage.NavigationLoginPage.PushAsync(page));
        }

        private async Task Register()
        {
            var registerView = _resolverService.Get<IRegisterView>();

            if (registerView == null)
            {
                return;
            }

            await Device.InvokeOnMainThreadAsync(() => LocatorPage.NavigationLoginPage.PushAsync((Page)registerView));
        }

        private async Task Login()
        {
            // Busy is set first so the toggle command is disabled for the whole attempt.
            IsAuthenticationRunning = true;
            IsError = false;

            // Empty credentials are rejected locally without any call to the service.
            if (_username.IsNullOrEmpty() || _password.IsNullOrEmpty())
            {
                IsError = true;
                Error = AppResources.MissingCredentials;
            }
            else
            {
                Status = AppResources.AuthenticationInProgress;

                // Surrounding spaces are removed before the name is compared or sent; the password
                // is trimmed when the identity is built.
                var username = _username.Trim();
                
                if (Device.RuntimePlatform == Device.iOS && username == IOS_CHECKING_USERNAME && !IsDeveloperMode)
                {
                    // Store review account uses the production server (no demo server URL exists)
                    await _settingsService.SetServerType(ServerTypeEnum.Prod).RunOnThread();
                }
                else
                {
                    // Outside developer mode this always stores Prod, whatever the picker shows.
                    await _settingsService.SetServerType(GetServerType()).RunOnThread();
                }

                IUserIdentity userIdentity = username.IsValidEmail()
                    ? new UserIdentity
                    {
                        Email = username,
                        Password = _password.Trim()
                    }
                    : new UserIdentity
                    {
                        Username = username,
                        Password = _password.Trim()
                    };

                var authenticationResult = await _authenticationService.Login(userIdentity).RunOnThread();

                if (authenticationResult.IsAuthenticated)
                {
                    // Authentication alone is not enough; the token must also pass a separate
                    // access check, or the UnauthorizedLogin error is shown.
                    var access = await _authenticationService.CheckAccess(authenticationResult.Token).RunOnThread();

                    if (access)
                    {
                        Status = AppResources.UpdateCacheInProgress;
                        // The screen lock is on for the long cache work and is switched off again
                        // before navigation.
                        ScreenHelper.EnableScreenLock();

                        // Queued requests are replayed first, then every cache is refreshed and
                        // vacuumed, and only after that is the connected user set.
                        await _networkRequestCacheService.TryExecuteAll().RunOnThread();
                        await _cacheManagerService.UpdateAll(false).RunOnThread();
                        await _cacheManagerService.Vacuum().RunOnThread();

                        await _userService.SetConnectedUser().RunOnThread();

                        ScreenHelper.DisableScreenLock();

                        // Without a running application there is no main page to replace, so
                        // navigation is skipped.
                        if (Xamarin.Forms.Application.Current != null)
                        {
                            var flyoutPage = await LocatorPage.RenewFlyoutPage();

                            if (flyoutPage != null)
                            {
                                // MainPage is swapped on the main thread because it changes the
                                // visible UI.
                                Device.BeginInvokeOnMainThread(() =>
                                {
                                    Xamarin.Forms.Application.Current.MainPage = flyoutPage;
                                });

                                // In read-only mode the user is warned once the main page has been
                                // queued for replacement.
                                if (Configuration.IsReadonly)
                                {

                                    _userMessageManager.Dialog.DisplayAlert(AppResources.MaintenanceInProgress, AppResources.YouCanUseVelvivioInReadonlyOnly, AppResources.Ok);
                                }
                            }
                        }
                    }
                    else
                    {
                        IsError = true;
                        Error = AppResources.UnauthorizedLogin;
                        Status = string.Empty;
                    }
                }
                else
                {
                    IsError = true;
                    // The service's own error text is shown when authentication fails.
                    Error = authenticationResult.Error;
                    Status = string.Empty;
                }
            }

            // Reached after every outcome above, success or error, so the screen and the toggle
            // become usable again.
            IsAuthenticationRunning = false;
        }

        /// <summary>
        /// The picker selection is honoured only in developer mode. Otherwise Prod is always used.
        /// </summary>
        private ServerTypeEnum GetServerType()
        {
            if (!IsDeveloperMode)
            {
                return ServerTypeEnum.Prod;
            }

            // The index, already kept in range by the setter, picks a friendly name that is
            // converted back to the enum.
            return ServerTypeHelper.ConvertFriendlyNameToEnum(ServerTypeHelper.Types[ServerTypeSelectedIndex]);
        }
    }
}
