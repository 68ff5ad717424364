/*
 * Backs the main settings screen by building a fixed set of menu rows and running the action
 * behind the row the user picks. NavigateToMenuSelected switches on the row identifier to
 * synchronize the caches, open the app's system settings, show the logs or the network request
 * cache, show version details, check for updates, delete downloaded files, open the advanced
 * settings, or mail a zipped copy of the SQLite cache. Long operations show a spinner through the
 * notifier first and dismiss it afterwards. Synchronization replays queued network requests first,
 * then updates the caches and broadcasts a cache update.
 */
using Velvivio.DataSource.Cache.SQLite;
using Velvivio.Model.Document;
using Velvivio.Model.File;
using Velvivio.Model.ServiceDelivery;
using Velvivio.Model.Version;
using Velvivio.Resource;
using Velvivio.Service.Application;
using Velvivio.Service.Cache;
using Velvivio.Service.Cache.Network;
using Velvivio.Service.Catalog;
using Velvivio.Service.Mail;
using Velvivio.Service.Messaging.Cache;
using Velvivio.Service.Permissions;
using Velvivio.Service.Settings;
using Velvivio.Service.User;
using Velvivio.Toolkit;
using Velvivio.Toolkit.ActionSheet;
using Velvivio.Toolkit.Device;
using Velvivio.Toolkit.Environment;
using Velvivio.Toolkit.Extensions;
using Velvivio.Toolkit.Helper;
using Velvivio.Toolkit.UserMessage;
using Velvivio.Toolkit.Version;
using Velvivio.Toolkit.ViewModel;
using Velvivio.ViewModel.Navigation;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading.Tasks;
using Xamarin.Essentials;

namespace Velvivio.ViewModel.Settings
{
    public class SettingsViewModel : ViewModelBase, ISettingsViewModel
    {
        #region Private readonly fields

        /// <summary>
        /// Kept in insertion order; SettingsList exposes it sorted.
        /// </summary>
        private readonly IList<MenuItem> _settingsList;
        private readonly INavigationManager _navigationManager;
        private readonly ISettingsService _settingsService;
        private readonly IUserMessageManager _userMessageManager;
        private readonly INetworkRequestCacheService _networkRequestCacheService;
        private readonly IUserService _userService;
        private readonly IApplicationUpdaterService _applicationUpdaterService;
        private readonly ICacheManagerService _cacheManagerService;
        private readonly ICacheMessagingService _cacheMessagingService;
        private readonly IMailService _mailService;
        private readonly IPermissionService _permissionService;
        private readonly IEnvironment _environment;
        private readonly IVersionInfo _versionInfo;
        private readonly IDeviceInfo _deviceInfo;
        #endregion

        #region Constructors

        public SettingsViewModel(INavigationManager navigationManager, 
                                 ISettingsService settingsService, 
                                 ICacheManagerService cacheManagerService,
                                 ICacheMessagingService cacheMessagingService,
                                 INetworkRequestCacheService networkRequestCacheService,
                                 IUserService userService, 
                                 IApplicationUpdaterService applicationUpdateService, 
                                 IEnvironment environment,
                                 IMailService mailService,
                                 IPermissionService permissionService,
                                 IUserMessageManager userMessageManager,
                                 IVersionInfo versionInfo,
                                 IDeviceInfo deviceInfo)
        {
            _navigationManager = navigationManager;
            _settingsService = settingsService;
            _cacheManagerService = cacheManagerService;
            _cacheMessagingService = cacheMessagingService;
            _networkRequestCacheService = networkRequestCacheService;
            _userService = userService;
            _applicationUpdaterService = applicationUpdateService;
            _environment = environment;
            _mailService = mailService;
            _permissionService = permissionService;
            _userMessageManager = userMessageManager;
            _versionInfo = versionInfo;
            _deviceInfo = deviceInfo;

            _settingsList = new List<MenuItem>();
        }
        #endregion

        #region Public properties

        public IList<MenuItem> SettingsList
        {
            get
            {
                // Sorted by Title on every read and returned as a new list, so the order follows
                // the localized titles and changes to the returned list never reach _settingsList.
                return _settingsList.OrderBy(mi => mi.Title)
                                    .ToList();
            }
        }
        #endregion

        #region Public methods

        /// <summary>
        /// Appends without clearing first, so each call adds another nine rows.
        /// </summary>
        public void Initialize()
        {
            _settingsList.Add(new MenuItem(MenuItemIdentifierEnum.Synchronize, AppResources.Synchronize, "fa-cloud-download", hasSeparatorAfter: false, hasCheckbox: false, false));
            _settingsList.Add(new MenuItem(MenuItemIdentifierEnum.AppSettings, AppResources.AppSettings, GetAppSettingsIcon(), hasSeparatorAfter: false, hasCheckbox: false, false));
            _settingsList.Add(new MenuItem(MenuItemIdentifierEnum.Logs, AppResources.Logs, "fa-file-text-o", hasSeparatorAfter: false, hasCheckbox: false, false));
            _settingsList.Add(new MenuItem(MenuItemIdentifierEnum.Database, AppResources.Database, "fa-database", hasSeparatorAfter: false, hasCheckbox: false, false));
            _settingsList.Add(new MenuItem(MenuItemIdentifierEnum.NetworkRequestCache, AppResources.NetworkRequestCache, "fa-cloud-upload", hasSeparatorAfter: false, hasCheckbox: false, false));
            _settingsList.Add(new MenuItem(MenuItemIdentifierEnum.About, AppResources.About, "fa-info", hasSeparatorAfter: false, hasCheckbox: false, false));
            _settingsList.Add(new MenuItem(MenuItemIdentifierEnum.CheckUpdates, AppResources.CheckUpdates, "fa-refresh", hasSeparatorAfter: false, hasCheckbox: false, false));
            _settingsList.Add(new MenuItem(MenuItemIdentifierEnum.Cleanup, AppResources.DeleteDownloadedFiles, "fa-trash", hasSeparatorAfter: false, hasCheckbox: false, false));
            _settingsList.Add(new MenuItem(MenuItemIdentifierEnum.AdvancedSettings, AppResources.AdvancedSettings, "fa-cog", hasSeparatorAfter: false, hasCheckbox: false, false));

            // SettingsList is computed, so its change has to be raised by hand once the rows are
            // in.
            RaisePropertyChanged(nameof(SettingsList));
        }

        public async Task NavigateToMenuSelected(object menu)
        {
            // A direct cast: anything other than a MenuItem throws InvalidCastException, and null
            // throws NullReferenceException when Identifier is read.
            var menuItem = (MenuItem)menu;
            switch (menuItem.Identifier)
            {
                case MenuItemIdentifierEnum.Synchronize:
                    var allActions = CreateButtonsActionForSynchronization();
                    // The sheet offers update-only and reset, with ActionNothing as the cancel
                    // text; ActionSheetHelper.Convert maps the chosen text to ActionSheetEnum.
                    var actionSelected = await _userMessageManager.Dialog.DisplayActionSheet(AppResources.ChooseSynchronizationMethod, AppResources.ActionNothing, null, allActions);
                    ScreenHelper.EnableScreenLock();
                    switch (ActionSheetHelper.Convert(actionSelected))
                    {
                        case ActionSheetEnum.Update:
                            await UpdateCache(withReset: false);
                            break;
                        // A reset first deletes the downloaded files and then updates the caches
                        // with withReset set.
                        case ActionSheetEnum.Reset:
                            Cleanup();
                            await UpdateCache(withReset: true);
                            break;
                        // Extended and Historique are recognized but do nothing.
                        case ActionSheetEnum.Extended:
                            break;
                        case ActionSheetEnum.Historique:
                            break;
                        // The action sheet also returns the cancel text or null; these do nothing.
                        case ActionSheetEnum.Nothing:
                        case ActionSheetEnum.None:
                            break;
                        // Any other result shows an alert titled with the chosen text, saying that
                        // the feature is not implemented yet.
                        default:
                            await _userMessageManager.Dialog.DisplayAlert(actionSelected, AppResources.FeatureNotYetImplemented, AppResources.Ok);
                            break;
                    }

                    // Reached after every sheet choice, including cancel.
                    ScreenHelper.DisableScreenLock();
                    break;
                case MenuItemIdentifierEnum.AppSettings:
                    // Opens the platform settings page for this app through Xamarin.Essentials.
                    AppInfo.ShowSettingsUI();
                    break;
                case MenuItemIdentifierEnum.Logs:
                    await _navigationManager.ShowLogs();
                    break;
                case MenuItemIdentifierEnum.Database:
                    // The spinner stays up through the permission check, the zipping and the mail
                    // composition, and it is dismissed even when SendCacheDatabase returns early
                    // because permission or the file is missing.
                    _userMessageManager.Notifier.ShowSpinner(AppResources.CompressingDatabaseProgress);
                    await SendCacheDatabase();
                    _userMessageManager.Notifier.Dismiss();
                    break;
                case MenuItemIdentifierEnum.NetworkRequestCache:
                    await _navigationManager.ShowNetworkRequestCache();
                    break;
                case MenuItemIdentifierEnum.About:
                    var sb = new StringBuilder();
                    // The version line is always shown; model, idiom, OS version and server
                    // platform are added only in developer mode, so a normal user sees a single
                    // line.
                    sb.AppendLine($"{AppResources.Version} : {_versionInfo.Version}");

                    var developerMode = await _settingsService.GetDeveloperMode().RunOnThread();
                    if (developerMode)
                    {
                        // GetServerType is awaited directly, unlike GetDeveloperMode, which goes
                        // through RunOnThread.
                        var platform = (await _settingsService.GetServerType()).GetFriendlyName();
                        sb.AppendLine($"{AppResources.Model} : {_deviceInfo.Model} ({_deviceInfo.Idiom})");
                        sb.AppendLine($"{AppResources.OperatingSystem} : {_deviceInfo.Version}");
                        sb.Append($"{AppResources.Platform} : {platform}");
                    }

                    await _userMessageManager.Dialog.DisplayAlert("Velvivio", sb.ToString(), AppResources.Ok);
                    break;
                case MenuItemIdentifierEnum.CheckUpdates:
                    _userMessageManager.Notifier.ShowSpinner(AppResources.CheckUpdatesProgress);
                    var newUpdate = await _applicationUpdaterService.CheckIfNewVersionAvailable().RunOnThread();
                    // Mandatory and Optional both open the changelog popup with their type;
                    // NoUpdate and any other value show nothing and only close the spinner.
                    switch (newUpdate)
                    {
                        case UpdateTypeEnum.Mandatory:
                            ShowUpdate(UpdateTypeEnum.Mandatory);
                            break;
                        case UpdateTypeEnum.Optional:
                            ShowUpdate(UpdateTypeEnum.Optional);
                            break;
                        case UpdateTypeEnum.NoUpdate:
                            break;
                    }
                    
                    _userMessageManager.Notifier.Dismiss();
                    break;
                case MenuItemIdentifierEnum.Cleanup:
                    // Returns true only for Yes; No leaves the files in place.
                    var deleteFiles = await _userMessageManager.Dialog.DisplayAlert(menuItem.Title, AppResources.ConfirmDeleteDownloadedFiles, AppResources.Yes, AppResources.No);
                    if (deleteFiles)
                    {
                        Cleanup();
                    }

                    break;
                case MenuItemIdentifierEnum.AdvancedSettings:
                    await _navigationManager.ShowAdvancedSettings();
                    break;
            }
        }
        #endregion

        #region Private methods

        /// <summary>
        /// Shows its own spinner, so the caller only adds the screen-lock calls around it. Queued
        /// network requests are attempted first, then UpdateAll runs (with a reset when withReset
        /// is true), and only after both have finished is OnUpdateCache sent and the spinner
        /// dismissed.
        /// </summary>
        private async Task UpdateCache(bool withReset)
        {
            _userMessageManager.Notifier.ShowSpinner(AppResources.SynchronizationProgress);

            await _networkRequestCacheService.TryExecuteAll()
                                             .RunOnThread();

            await _cacheManagerService.UpdateAll(withReset)
                                      .RunOnThread();

            _cacheMessagingService.OnUpdateCache(this);
            _userMessageManager.Notifier.Dismiss();
        }

        private async Task SendCacheDatabase()
        {
            // Both storage read and storage write permissions are required; if they are refused, a
            // snackbar is shown and nothing is sent.
            var authorized = await _permissionService.CheckPermissions<Permissions.StorageRead, Permissions.StorageWrite>().RunOnThread();
            if (!authorized)
            {
                _userMessageManager.Notifier.ShowSnackbar(AppResources.MailNotGranted);

                return;
            }

            var localPath = SQLiteCache.DatabasePath;
            // With no database file there is nothing to send, and the method returns without any
            // message.
            if (!IOHelper.IsFileExists(localPath))
            {
                return;
            }

            var bodyBuilder = new StringBuilder();
            var userResult = await _userService.GetConnectedUser().RunOnThread();
            // The username line is added only when the user lookup succeeds (IsRight); otherwise
            // the body starts at the version line.
            if (userResult.IsRight)
            {
                bodyBuilder.AppendLine($"{AppResources.Username} : {userResult.R.Username}");
            }

            bodyBuilder.AppendLine($"{AppResources.Version} : {_versionInfo.Version}");
            bodyBuilder.AppendLine($"{AppResources.Model} : {_deviceInfo.Model} ({_deviceInfo.Idiom})");
            bodyBuilder.AppendLine($"{AppResources.OperatingSystem} : {_deviceInfo.Version}");

            // The zipped database goes out as an in-memory attachment named after the database
            // file with a .zip suffix.
            var memStream = await ZipDatabase(localPath);
            var fileStream = new FileStreamExtended("Velvivio.db3.zip", memStream);
            var mailResult = _mailService.ComposeMail(new List<IFileStream> { fileStream }, new string[] { "dev@support.example" }, AppResources.DatabaseMailSubject, bodyBuilder.ToString());
            // ComposeMail returns its result synchronously; Sent needs no message, and each of the
            // two failure results shows its own snackbar.
            switch (mailResult)
            {
                case MailResult.Sent:
                    break;
                case MailResult.CannotSend:
                    _userMessageManager.Notifier.ShowSnackbar(AppResources.UnableSendMailDatabase);
                    break;
                case MailResult.NotSupported:
                    _userMessageManager.Notifier.ShowSnackbar(AppResources.SendMailUnsupported);
                    break;
            }
        }

        /// <summary>
        /// Zips on a worker thread so the UI spinner keeps turning. The caller receives the stream
        /// and takes ownership of it. The cache runs in write-ahead-log mode, so the log is first
        /// written back into the database file, which alone is zipped.
        /// </summary>
        private static async Task<Stream> ZipDatabase(string path)
        {
            return await Task.Run(() =>
            {
                // A separate connection is opened only for the checkpoint and is closed before the
                // file is read; TRUNCATE also cuts the log file down to zero bytes.
                using (var connection = new SQLite.SQLiteConnection(path))
                    connection.ExecuteScalar<int>("PRAGMA wal_checkpoint(TRUNCATE)");

                var archive = new Syncfusion.Compression.Zip.ZipArchive
                {
                    DefaultCompressionLevel = Syncfusion.Compression.CompressionLevel.Normal
                };
                
                // The entry takes the bare file name, so the zip holds no folder path.
                archive.AddItem(IOHelper.GetFileName(path), IOHelper.OpenFile(path), true, global::Syncfusion.Compression.FileAttributes.Normal);

                var memStream = new MemoryStream();
                // The archive is written into the memory stream before Close, and that stream is
                // what the task returns.
                archive.Save(memStream, false);
                archive.Close();

                return memStream;
            });
        }

        private static string[] CreateButtonsActionForSynchronization()
        {
            // Order of the buttons in the action sheet: update-only first, then reset.
            return new List<string> { AppResources.ActionUpdateOnly, AppResources.ActionReset }.ToArray();
        }

        private static string GetAppSettingsIcon()
        {
            // Android and iOS get their brand icons; any other runtime platform falls back to
            // fa-gear.
            switch (Xamarin.Forms.Device.RuntimePlatform)
            {
                case Xamarin.Forms.Device.Android:
                    return "fa-android";
                case Xamarin.Forms.Device.iOS:
                    return "fa-apple";
            }

            return "fa-gear";
        }

        private void Cleanup()
        {
            // Removes the Velvivio folder under the documents folder; both the Cleanup row and a
            // reset synchronization call this.
            IOHelper.DeleteDirectory($"{_environment.DocumentsFolder}/Velvivio/");
        }

        private void ShowUpdate(UpdateTypeEnum type)
        {
            _navigationManager.ShowChangelogPopup(type);
        }
        #endregion
    }
}
