/*
 * Refreshes the local data cache from the server and records the outcome. UpdateAll first checks
 * that the SQLite cache is initialized and that internet access is available. It clears local data
 * when a reset is requested or the environment is new, and otherwise asks the outdated-data
 * service which entity types need refreshing and from which date. It then runs the registered
 * per-entity updates in list order, combines their results, and shows a snackbar on failure.
 * Finally it refreshes the currency context and the planning and menu views, and persists and
 * broadcasts the synchronization state. Vacuum compacts both underlying stores.
 */
using Autofac;
using Velvivio.DataSource.Cache;
using Velvivio.DataSource.Cache.SQLite;
using Velvivio.Model.Cache;
using Velvivio.Model.Data;
using Velvivio.Toolkit.Extensions;
using Velvivio.Model.Settings;
using Velvivio.Model.Synchronization;
using Velvivio.Model.View;
using Velvivio.Resource;
using Velvivio.Service.Cache.Appointment;
using Velvivio.Service.Cache.Catalog;
using Velvivio.Service.Cache.Customer;
using Velvivio.Service.Cache.Customer.Equipment;
using Velvivio.Service.Cache.CustomField;
using Velvivio.Service.Cache.Event;
using Velvivio.Service.Cache.EventType;
using Velvivio.Service.Cache.Intervention;
using Velvivio.Service.Cache.Intervention.Attachment;
using Velvivio.Service.Cache.Intervention.Equipment;
using Velvivio.Service.Cache.InterventionReport;
using Velvivio.Service.Cache.InterventionType;
using Velvivio.Service.Cache.LaborPrice;
using Velvivio.Service.Cache.Metadata;
using Velvivio.Service.Cache.Network;
using Velvivio.Service.Cache.Invoice;
using Velvivio.Service.Cache.Part;
using Velvivio.Service.Cache.Customer.History;
using Velvivio.Service.Cache.PartCategory;
using Velvivio.Service.Cache.Part;
using Velvivio.Service.Cache.ServiceDelivery;
using Velvivio.Service.Cache.Settings;
using Velvivio.Service.Cache.Travel;
using Velvivio.Service.Cache.Invoice.Attachment;
using Velvivio.Service.Cache.InterventionReport.Attachment;
using Velvivio.Service.Cache.User;
using Velvivio.Service.Data;
using Velvivio.Service.Messaging.Cache;
using Velvivio.Service.Messaging.Synchronization;
using Velvivio.Service.Cache.Network;
using Velvivio.Service.Settings;
using Velvivio.Service.User;
using Velvivio.Toolkit;
using Velvivio.Toolkit.Extensions;
using Velvivio.Toolkit.UserMessage;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Xamarin.Essentials;
using Xamarin.Forms;

namespace Velvivio.Service.Cache
{
    /// <summary>
    /// Coordinates the per-entity cache services; it holds no state beyond the injected services
    /// and the request list fixed at construction.
    /// </summary>
    public class CacheManagerService : ICacheManagerService
    {
        private readonly ISQLiteCache _sqliteCache;
        private readonly IAkavacheCache _akavacheCache;
        private readonly ISettingsService _settingsService;
        private readonly ISynchronizationMessagingService _synchronizationMessagingService;
        private readonly INetworkRequestCacheService _networkRequestCacheService;
        private readonly IMetadataCacheService _metadataCacheService;
        private readonly ICacheMessagingService _cacheMessagingService;
        private readonly IUserService _userService;
        private readonly IUserMessageManager _userMessageManager;
        private readonly IOutdatedDataService _outdatedDataService;
        /// <summary>
        /// Ordered pairs of entity type and update delegate; each delegate takes the date to fetch
        /// changes from and returns whether it succeeded. UpdateAll runs them strictly in this
        /// order.
        /// </summary>
        private readonly List<Tuple<RequestType, Func<DateTime, Task<bool>>>> _requests;

        /// <summary>
        /// Most injected cache services are not kept as fields; only their Update method, or
        /// Cleanup for the cleaner, is captured in _requests.
        /// </summary>
        public CacheManagerService(
            ISQLiteCache sqliteCache,
            IAkavacheCache akavacheCache,
            IGeneralSettingsCacheService generalSettingsCacheService,
            IPlanningSettingsCacheService planningSettingsCacheService,
            IInterventionTypeCacheService interventionTypeCacheService,
            ICustomFieldCacheService customFieldCacheService,
            IEventTypeCacheService eventTypeCacheService,
            IInterventionCacheService interventionCacheService,
            IInterventionAttachmentCacheService interventionAttachmentCacheService,
            IInterventionEquipmentCacheService interventionEquipmentCacheService,
            ICustomerCacheService customerCacheService,
            ICustomerEquipmentCacheService equipmentCacheService,
            ICustomerEquipmentCategoryCacheService equipmentCategoryCacheService,
            ICustomerEquipmentEnergyCacheService equipmentEnergyCacheService,
            ICustomerEquipmentMarkCacheService equipmentMarkCacheService,
            ICustomerEquipmentTypeCacheService equipmentTypeCacheService,
            ICustomerEquipmentAttachmentCacheService equipmentAttachmentCacheService,
            ICustomerHistoryCacheService customerHistoryCacheService,
            IUserCacheService userCacheService,
            IAppointmentCacheService appointmentCacheService,
            IEventCacheService eventCacheService,
            ICatalogCacheService catalogCacheService,
            IPartCategoryCacheService partCategoryCacheService,
            IPartCacheService partCacheService,
            IPartCategoryPictureCacheService partCategoryPictureCacheService,
            IPartPictureCacheService partPictureCacheService,
            IServiceDeliveryCacheService serviceDeliveryCacheService,
            ILaborPriceCacheService laborPriceCacheService,
            ITravelOptionsCacheService travelOptionsCacheService,
            ITravelPackageCacheService travelPackageCacheService,
            IInvoiceCacheService invoiceCacheService,
            IInvoiceItemCacheService invoiceItemCacheService,
            IInvoiceAttachmentCacheService invoiceAttachmentCacheService,
            IInterventionReportCacheService interventionReportCacheService,
            IInterventionReportItemCacheService interventionReportItemCacheService,
            IInterventionReportAttachmentCacheService interventionReportAttachmentCacheService,
            ICleanerCacheService cleanerCacheService,
            IMetadataCacheService metadataCacheService,
            ICacheMessagingService cacheMessagingService,
            IUserService userService,
            IUserMessageManager userMessageManager,
            INetworkRequestCacheService networkRequestCacheService,
            ISettingsService settingsService,
            ISynchronizationMessagingService synchronizationMessagingService,
            IOutdatedDataService outdatedDataService)
        {
            _sqliteCache = sqliteCache;
            _akavacheCache = akavacheCache;
            _metadataCacheService = metadataCacheService;
            _cacheMessagingService = cacheMessagingService;
            _userService = userService;
            _userMessageManager = userMessageManager;
            _networkRequestCacheService = networkRequestCacheService;
            _settingsService = settingsService;
            _synchronizationMessagingService = synchronizationMessagingService;
            _outdatedDataService = outdatedDataService;

            #region Request
            // This list holds 35 entries, so progress messages report a total of 35. Cleanup is
            // registered last and therefore runs after every entity update.
            _requests = new List<Tuple<RequestType, Func<DateTime, Task<bool>>>>()
            {
                new Tuple<RequestType, Func<DateTime, Task<bool>>>(RequestType.GeneralSettings, generalSettingsCacheService.Update),
                new Tuple<RequestType, Func<DateTime, Task<bool>>>(RequestType.PlanningSettings, planningSettingsCacheService.Update),
                new Tuple<RequestType, Func<DateTime, Task<bool>>>(RequestType.InterventionType, interventionTypeCacheService.Update),
                new Tuple<RequestType, Func<DateTime, Task<bool>>>(RequestType.CustomField, customFieldCacheService.Update),
                new Tuple<RequestType, Func<DateTime, Task<bool>>>(RequestType.EventType, eventTypeCacheService.Update),
                new Tuple<RequestType, Func<DateTime, Task<bool>>>(RequestType.ServiceDelivery, serviceDeliveryCacheService.Update),
                new Tuple<RequestType, Func<DateTime, Task<bool>>>(RequestType.LaborPrice, laborPriceCacheService.Update),
                new Tuple<RequestType, Func<DateTime, Task<bool>>>(RequestType.TravelOptions, travelOptionsCacheService.Update),
                new Tuple<RequestType, Func<DateTime, Task<bool>>>(RequestType.TravelPackage, travelPackageCacheService.Update),
                new Tuple<RequestType, Func<DateTime, Task<bool>>>(RequestType.User, userCacheService.Update),
                new Tuple<RequestType, Func<DateTime, Task<bool>>>(RequestType.Customer, customerCacheService.Update),
                new Tuple<RequestType, Func<DateTime, Task<bool>>>(RequestType.CustomerHistory, customerHistoryCacheService.Update),
                new Tuple<RequestType, Func<DateTime, Task<bool>>>(RequestType.Appointment, appointmentCacheService.Update),
                new Tuple<RequestType, Func<DateTime, Task<bool>>>(RequestType.Event, eventCacheService.Update),
                new Tuple<RequestType, Func<DateTime, Task<bool>>>(RequestType.Intervention, interventionCacheService.Update),
                new Tuple<RequestType, Func<DateTime, Task<bool>>>(RequestType.InterventionAttachment, interventionAttachmentCacheService.Update),
                new Tuple<RequestType, Func<DateTime, Task<bool>>>(RequestType.InterventionEquipment, interventionEquipmentCacheService.Update),
                new Tuple<RequestType, Func<DateTime, Task<bool>>>(RequestType.Part, partCacheService.Update),
                new Tuple<RequestType, Func<DateTime, Task<bool>>>(RequestType.PartPicture, partPictureCacheService.Update),
                new Tuple<RequestType, Func<DateTime, Task<bool>>>(RequestType.PartCategory, partCategoryCacheService.Update),
                new Tuple<RequestType, Func<DateTime, Task<bool>>>(RequestType.PartCategoryPicture, partCategoryPictureCacheService.Update),
                new Tuple<RequestType, Func<DateTime, Task<bool>>>(RequestType.Catalog, catalogCacheService.Update),
                new Tuple<RequestType, Func<DateTime, Task<bool>>>(RequestType.InvoiceAttachment, invoiceAttachmentCacheService.Update),
                new Tuple<RequestType, Func<DateTime, Task<bool>>>(RequestType.InvoiceItem, invoiceItemCacheService.Update),
                new Tuple<RequestType, Func<DateTime, Task<bool>>>(RequestType.Invoice, invoiceCacheService.Update),
                new Tuple<RequestType, Func<DateTime, Task<bool>>>(RequestType.InterventionReportAttachment, interventionReportAttachmentCacheService.Update),
                new Tuple<RequestType, Func<DateTime, Task<bool>>>(RequestType.InterventionReportItem, interventionReportItemCacheService.Update),
                new Tuple<RequestType, Func<DateTime, Task<bool>>>(RequestType.InterventionReport, interventionReportCacheService.Update),
                new Tuple<RequestType, Func<DateTime, Task<bool>>>(RequestType.EquipmentMark, equipmentMarkCacheService.Update),
                new Tuple<RequestType, Func<DateTime, Task<bool>>>(RequestType.EquipmentEnergy, equipmentEnergyCacheService.Update),
                new Tuple<RequestType, Func<DateTime, Task<bool>>>(RequestType.EquipmentCategory, equipmentCategoryCacheService.Update),
                new Tuple<RequestType, Func<DateTime, Task<bool>>>(RequestType.EquipmentType, equipmentTypeCacheService.Update),
                new Tuple<RequestType, Func<DateTime, Task<bool>>>(RequestType.Equipment, equipmentCacheService.Update),
                new Tuple<RequestType, Func<DateTime, Task<bool>>>(RequestType.EquipmentAttachment, equipmentAttachmentCacheService.Update),
                new Tuple<RequestType, Func<DateTime, Task<bool>>>(RequestType.Cleanup, cleanerCacheService.Cleanup),
            };
            #endregion
        }

        /// <summary>
        /// withReset forces a full wipe and reload. A new environment causes the same wipe even
        /// when withReset is false.
        /// </summary>
        public async Task UpdateAll(bool withReset = false)
        {
            // Returns silently if the SQLite cache is not initialized: no message, no UI refresh
            // and no change to the synchronization state.
            if (!_sqliteCache.IsInitialized)
                return;

            // Only Internet and ConstrainedInternet continue. Any other access level exits early
            // and also leaves the synchronization state untouched.
            if (!Connectivity.NetworkAccess.IsIn(NetworkAccess.Internet, NetworkAccess.ConstrainedInternet))
                return;

            // This is the starting value for the reset path; on the normal path it is replaced by
            // the result of _outdatedDataService.Get().
            var outdatedData = OutdatedData.Outdated(MetadataSummary.Min);
            // On reset, local data and stored network requests are deleted before the metadata
            // cache is refreshed. The update loop then runs against an empty store.
            if (withReset || await _metadataCacheService.IsNewEnvironment())
            {
                await _sqliteCache.DeleteAllAsync();
                await _networkRequestCacheService.RemoveAll();
                await _metadataCacheService.UpdateMetadataCache();
                // Set to true so that the connected user is set after the loop, even when the
                // reset came from a new environment rather than from the caller.
                withReset = true;
            }
            else
            {
                outdatedData = await _outdatedDataService.Get();
            }

            var isAllSuccess = true;
            foreach (var request in _requests)
            {
                // A progress message is sent for every entry, including types that are then
                // skipped as up to date, so listeners count all 35 steps.
                _cacheMessagingService.OnUpdateCacheRequest(Tuple.Create(request.Item1.GetFriendlyName(), _requests.Count));

                // Only types reported as outdated are updated, and delta becomes that service's
                // fromDate. Types that are not outdated neither run nor affect isAllSuccess.
                var (isOutdated, delta) = outdatedData.Get(request.Item1);
                if (isOutdated)
                {
                    var result = await request.Item2(delta);
                    // With &=, a single false result makes the whole run a failure, but the
                    // remaining requests still run. An exception thrown by an update is not caught
                    // here; it ends UpdateAll before the state is saved.
                    isAllSuccess &= result;
                }
            }

            // Runs only on the reset path, after all entity updates have completed.
            if (withReset)
                await _userService.SetConnectedUser();

            // The environment check is repeated after the loop. The failure snackbar appears if
            // any update returned false or if the environment is still reported as new, even when
            // every update succeeded.
            if (!isAllSuccess || await _metadataCacheService.IsNewEnvironment())
            {
                _userMessageManager.Notifier.ShowSnackbar(AppResources.UpdateCacheFailed);
            }

            // Context is updated only when the settings lookup succeeds (IsRight). Otherwise the
            // previously set currency and tax name remain.
            var generalSettings = await _settingsService.GetGeneral();
            if (generalSettings.IsRight)
                Context.Set(generalSettings.R.CurrencyType, generalSettings.R.TaxName);

            // The planning view is re-initialized only when the flyout detail is a NavigationPage
            // whose root implements IPlanningView. If the page is null, this step and the menu
            // step are both skipped.
            var page = await LocatorPage.GetFlyoutPage();
            if (page?.Detail is NavigationPage navigationPage && navigationPage.RootPage is IPlanningView rootView)
                await rootView.Initialize().RunOnThread();

            // The menu view is re-initialized independently of the planning view, whenever the
            // flyout pane implements IMainMenuView.
            if (page?.Flyout is IMainMenuView flyout)
                await flyout.Initialize();

            // The synchronization state is written last, after the UI refresh, using the combined
            // result of all updates that ran.
            await UpdateSynchronizationState(isAllSuccess);
        }

        /// <summary>
        /// The two stores are compacted one after the other. If the Akavache vacuum throws, the
        /// SQLite vacuum does not run.
        /// </summary>
        public async Task Vacuum()
        {
            await _akavacheCache.Vacuum();
            await _sqliteCache.Vacuum();
        }

        private async Task UpdateSynchronizationState(bool isAllSuccess)
        {
            var synchronizationState = await _settingsService.GetSynchronizationState();
            // The stored status is captured before the state object is modified, so the comparison
            // below uses the previous value.
            var currentStatut = synchronizationState.GettingStatus;

            if (isAllSuccess)
            {
                // The synchronization date advances only on success and uses local time. After an
                // Error, the earlier successful date is kept.
                synchronizationState.LastSynchronizationDate = DateTime.Now;
                synchronizationState.GettingStatus = SynchronizationStatusEnum.Success;
            }
            else
            {
                // Example: a stored Success followed by a failed run changes the status to Error,
                // so the state is saved and broadcast once; another failure after that is not
                // saved.
                synchronizationState.GettingStatus = SynchronizationStatusEnum.Error;
            }

            // A repeated Success is still saved and broadcast so that the new synchronization date is
            // kept. A repeated Error is neither saved nor broadcast again.
            if (currentStatut != synchronizationState.GettingStatus || currentStatut == SynchronizationStatusEnum.Success)
            {
                // The state is saved before it is broadcast, so subscribers that read settings see
                // the new status.
                await _settingsService.SetSynchronizationState(synchronizationState);
                _synchronizationMessagingService.OnStateChanged(this, synchronizationState);
            }
        }
    }
}
