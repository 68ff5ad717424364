/*
 * Backs a changelog popup that doubles as an update prompt. Initialize chooses the title, the
 * close caption, whether closing is allowed and whether the store button shows, based on the
 * update type. It then builds the changelog URL from the configured server address. Initialize
 * must run before the popup can be closed, because ClosePopupCommand is only created there.
 * Closing either pops the login navigation stack or asks the navigation manager to dismiss the
 * popup.
 */
using System;
using System.Threading.Tasks;
using Velvivio.Model.Version;
using Velvivio.Resource;
using Velvivio.Service.Application;
using static Velvivio.Service.LocatorPage;
using Velvivio.Service.Settings;
using Velvivio.Toolkit.Extensions;
using Velvivio.Toolkit.ViewModel;
using Velvivio.ViewModel.Navigation;
using Xamarin.CommunityToolkit.Helpers;
using Xamarin.Forms;

namespace Velvivio.ViewModel.Changelog
{
    public class ChangelogViewModel : ViewModelBase, IChangelogViewModel
    {
        private readonly ISettingsService _settingsService;
        private readonly IApplicationStoreManager _applicationStoreManager;
        private readonly INavigationManager _navigationManager;

        private string _title;
        private string _closeButtonTitle;
        private string _url;
        private bool _canClose;
        private bool _showDownloadButton;
        private Command _closePopupCommand;

        public ChangelogViewModel(ISettingsService settingsService, INavigationManager navigationManager, IApplicationStoreManager applicationStoreManager)
        {
            _settingsService = settingsService;
            _applicationStoreManager = applicationStoreManager;
            _navigationManager = navigationManager;

            OpenStoreCommand = new Command(OpenStore);

            // These defaults describe a plain changelog: closable, with no download button.
            // Initialize overrides them per update type.
            CanClose = true;
            ShowDownloadButton = false;
            Title = AppResources.Changelog;
            CloseButtonTitle = AppResources.Close;
        }

        public async Task Initialize(UpdateTypeEnum type, bool isStartup)
        {
            // The command captures isStartup, so each call to Initialize replaces it and raises a
            // change for bindings.
            ClosePopupCommand = new Command(() => ClosePopup(isStartup));

            // Mandatory disables closing and shows the download button. Optional keeps closing,
            // shows download and uses the Later caption. Any other value keeps the constructor
            // defaults.
            switch (type)
            {
                case UpdateTypeEnum.Mandatory :
                    CanClose = false;
                    ShowDownloadButton = true;
                    Title = AppResources.MandatoryUpdate;
                    break;
                case UpdateTypeEnum.Optional :
                    ShowDownloadButton = true;
                    Title = AppResources.OptionalUpdate;
                    CloseButtonTitle = AppResources.Later;
                    break;
            }

            var serverUri = await _settingsService.GetServerUri().RunOnThread();
            // This is plain concatenation with no separator, so the path joins cleanly only if the
            // base string ends with '/'. A null URI leaves just the relative path, because the
            // null string concatenates as empty.
            Url = serverUri?.ToString() + "query/api/v1/mobile/version/changelog";
        }

        public Command ClosePopupCommand
        {
            get => _closePopupCommand;
            private set
            {
                _closePopupCommand = value;
                RaisePropertyChanged();
            }
        }

        public Command OpenStoreCommand { get; }

        /// <summary>
        /// Like the other bindable properties here, each assignment raises a change notification
        /// whether or not the value changed.
        /// </summary>
        public string Title
        {
            get => _title;
            private set
            {
                _title = value;
                RaisePropertyChanged();
            }
        }

        public string CloseButtonTitle
        {
            get => _closeButtonTitle;
            private set
            {
                _closeButtonTitle = value;
                RaisePropertyChanged();
            }
        }

        public string Url
        {
            get => _url;
            private set
            {
                _url = value;
                RaisePropertyChanged();
            }
        }

        public bool CanClose
        {
            get => _canClose;
            private set
            {
                _canClose = value;
                RaisePropertyChanged();
            }
        }

        public bool ShowDownloadButton
        {
            get => _showDownloadButton;
            private set
            {
                _showDownloadButton = value;
                RaisePropertyChanged();
            }
        }

        private void OpenStore()
        {
            _applicationStoreManager.Open();
        }

        private void ClosePopup(bool isStartup)
        {
            // At startup the close pops NavigationLoginPage from the statically imported
            // LocatorPage instead of going through the navigation manager. The pop is queued to
            // the main thread and its task is not awaited, so ClosePopup returns before the page
            // leaves.
            if (isStartup)
            {
                Device.BeginInvokeOnMainThread(() =>
                {
                    NavigationLoginPage.PopAsync();
                });

                return;
            }

            _navigationManager.CloseChangelogPopup();
        }
    }
}
