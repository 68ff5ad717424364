/*
 * Shows one day's scheduled tasks, interventions and events, as a list of thumbnails, and runs the
 * actions a user can take on them. A full refresh resets the paging offset and asks a loader
 * delegate from the subclass for the day: the whole day on iOS, a first page elsewhere. It then
 * builds and initialises one thumbnail per task and swaps a new observable collection in on the
 * main thread, after which LoadOnDemand appends further pages. The IsRefreshing and
 * IsActionRunning flags are raised and released around these loads, and they gate the date and
 * load-more commands. The intervention and appointment actions call a service, then either update
 * the local model and cache on success or overwrite the cache with the server's copy on a
 * conflict, warn the user and request a planning refresh. Message bindings set up in the
 * constructor keep the list in step with customer, cache and read-only changes.
 */
using Velvivio.DataSource;
using Velvivio.Model.User;
using Velvivio.Model.User.AuthorizedAction;
using Velvivio.Model.Planning;
using Velvivio.Model.ScheduledTask;
using Velvivio.Model.Customer;
using Velvivio.Model.Intervention;
using Velvivio.Model.Intervention.Json;
using Velvivio.Model.Appointment;
using Velvivio.Model.Appointment.Status;
using Velvivio.Model.Appointment.Raw;
using Velvivio.Model.Document;
using Velvivio.Model.Invoice;
using Velvivio.Model.Invoice.Status;
using Velvivio.Model.Document;
using Velvivio.Model.InterventionReport;
using Velvivio.Model.Intervention.Status;
using Velvivio.Model.Event;
using Velvivio.Model.Event.Status;
using System;
using System.Threading.Tasks;
using System.Collections.Generic;
using Velvivio.ViewModel.Intervention;
using Velvivio.ViewModel.ScheduledTask;
using Velvivio.ViewModel.ScheduledTask;
using Velvivio.ViewModel.Navigation;
using Velvivio.ViewModel.Messaging.Customer;
using Velvivio.ViewModel.Messaging.Appointment;
using Velvivio.ViewModel.Messaging.ActionInProgress;
using Velvivio.Service.Messaging.Cache;
using Velvivio.Service.Invoice;
using Velvivio.Service.InterventionReport;
using Velvivio.Service.Intervention;
using Velvivio.Service.Intervention.Notifier;
using Velvivio.Service.Cache.Network;
using Velvivio.Service.Cache;
using Velvivio.Service.Intervention.CustomField;
using Velvivio.Service.Appointment;
using Velvivio.Service.Intervention.Equipment;
using Velvivio.Service.Intervention.Attachment;
using Velvivio.Service.Event;
using Velvivio.Service.Messaging.Event;
using Velvivio.Service.User;
using Velvivio.ViewModel.Event;
using Velvivio.Toolkit;
using Velvivio.Toolkit.ActionSheet;
using Velvivio.Toolkit.Controls;
using Velvivio.Toolkit.Messaging.Application;
using Velvivio.Toolkit.Planning;
using Velvivio.Toolkit.ViewModel;
using Velvivio.Toolkit.UserMessage;
using static Velvivio.Toolkit.Extensions.ObjectExtension;
using static Velvivio.Toolkit.Extensions.TaskExtension;
using static Velvivio.Toolkit.Extensions.EnumExtension;
using static Velvivio.Toolkit.Extensions.CommandExtension;
using static Velvivio.Toolkit.Extensions.ListExtension;
using static Velvivio.Toolkit.Helper.ScreenHelper;
using static Velvivio.Toolkit.Extensions.FloatExtension;
using static Velvivio.Resource.AppResources;
using static Velvivio.Resource.Configuration;
using static MoreLinq.Extensions.ForEachExtension;
using System.Linq;
using System.Collections.Specialized;
using System.Windows.Input;
using Xamarin.Forms;

namespace Velvivio.ViewModel.Planning
{
    /// <summary>
    /// Subclasses supply the loader delegate, the paging offset and the end-of-list flag. This
    /// class owns the thumbnail collection, both refresh paths, paging, the message handlers and
    /// the action helpers that subclasses call from their own commands.
    /// </summary>
    public abstract class PlanningForStatusViewModelBase : ViewModelBase
    {
        /// <summary>
        /// Services shared with subclasses. They are assigned once in the constructor and used as
        /// given: nothing in this class checks them for null before calling them.
        /// </summary>
        protected readonly INavigationManager NavigationManager;
        protected readonly IUserMessageManager UserMessageManager;
        protected readonly IApplicationMessagingService ApplicationMessagingService;
        protected readonly IAppointmentMessagingService AppointmentMessagingService;
        protected readonly IActionInProgressMessagingService ActionInProgressMessagingService;
        protected readonly ICacheMessagingService CacheMessagingService;
        protected readonly IInterventionService InterventionService;
        protected readonly IInvoiceService InvoiceService;
        protected readonly IInvoiceItemService InvoiceItemService;
        protected readonly IInterventionReportService InterventionReportService;
        protected readonly IInterventionReportItemService InterventionReportItemService;
        protected readonly IUserService UserService;
        /// <summary>
        /// Turns each IScheduledTask returned by the loader into a thumbnail view model. Every load
        /// path calls CreateViewModel and then awaits Initialize on the result before the thumbnail
        /// is put in the list.
        /// </summary>
        protected readonly IScheduledTaskThumbnailViewModelFactory ScheduledTaskThumbnailViewModelFactory;
        /// <summary>
        /// The page size used for paged loads.
        /// </summary>
        protected const int INTERVENTION_COUNT = 5;
        /// <summary>
        /// Services used only by the action helpers. After a conflict they write the server's copy
        /// of the intervention's custom fields, appointments, attachments and equipments into the
        /// cache, and the appointment service also carries the appointment requests themselves.
        /// </summary>
        private readonly IInterventionCustomFieldService _customFieldService;
        private readonly IAppointmentService _appointmentService;
        private readonly IInterventionEquipmentService _equipmentService;
        private readonly IInterventionAttachmentService _attachmentService;
        /// <summary>
        /// The event service and its messaging service are used only by BecomesEnded and
        /// BecomesCancelled.
        /// </summary>
        private readonly IEventService _eventService;
        private readonly IEventMessagingService _eventMessagingService;
        /// <summary>
        /// The cache manager is used only on a Connect refresh. The request cache is used there to
        /// replay queued requests, and also by the invoice and report existence checks.
        /// </summary>
        private readonly ICacheManagerService _cacheManagerService;
        private readonly INetworkRequestCacheService _networkRequestCacheService;
        /// <summary>
        /// Read only by PutNewTasks. When it is true, the thumbnails that IsNewScheduledTask picks
        /// out receive SetAsNew. The parameterless refresh and LoadOnDemand ignore it.
        /// </summary>
        private readonly bool _shouldFlagNewScheduledTask;
        /// <summary>
        /// Backing field of ScheduledTasksList. It is assigned only inside the property setter, so
        /// the CollectionChanged handler is always attached to the current instance and to no older
        /// one.
        /// </summary>
        private ExtendedObservableCollection<ScheduledTaskThumbnailViewModel> _scheduledTasksList;

        /// <summary>
        /// Set from the IsEndOfload flag returned by the loader, and forced true on error.
        /// </summary>
        public abstract bool IsEndOfList { get; set; }

        /// <summary>
        /// The paging offset, kept by the subclass and reset to 0 on each full refresh.
        /// </summary>
        protected abstract int InterventionCountStart { get; set; }

        /// <summary>
        /// subscriber is the owner given to the three message bindings at the end of the
        /// constructor. customerMessagingService is not kept in a field: it is used only to bind
        /// the customer update handler below. shouldFlagNewScheduledTask and funcGetTasks shape how
        /// the typed refresh behaves for this subclass.
        /// </summary>
        protected PlanningForStatusViewModelBase(
            INavigationManager navigationManager,
            IScheduledTaskThumbnailViewModelFactory scheduledTaskThumbnailViewModelFactory,
            IInterventionService interventionService,
            IInterventionCustomFieldService customFieldService,
            IAppointmentService appointmentService,
            IInterventionEquipmentService equipmentService,
            IInterventionAttachmentService attachmentService,
            IEventService eventService,
            IInvoiceService invoiceService,
            IInvoiceItemService invoiceItemService,
            IInterventionReportService interventionReportService,
            IInterventionReportItemService interventionReportItemService,
            ICacheManagerService cacheManagerService,
            ICustomerMessagingService customerMessagingService,
            IAppointmentMessagingService appointmentMessagingService,
            IEventMessagingService eventMessagingService,
            IActionInProgressMessagingService actionInProgressMessagingService,
            IApplicationMessagingService applicationMessagingService,
            ICacheMessagingService cacheMessagingService,
            INetworkRequestCacheService networkRequestCacheService,
            IUserMessageManager userMessageManager,
            bool shouldFlagNewScheduledTask,
            object subscriber,
            Func<IUser, DateTime, IRight<Tuple<int, int>>, Task<IEither<string, (bool IsEndOfload, IList<IScheduledTask> NewScheduledTask)>>> funcGetTasks,
            IUserService userService)
        {
            _cacheManagerService = cacheManagerService;
            _networkRequestCacheService = networkRequestCacheService;

            _customFieldService = customFieldService;
            _appointmentService = appointmentService;
            _equipmentService = equipmentService;
            _attachmentService = attachmentService;
            _eventService = eventService;
            _eventMessagingService = eventMessagingService;

            _shouldFlagNewScheduledTask = shouldFlagNewScheduledTask;

            // Stored in a protected property with a setter, so a subclass can replace the loader
            // later. Every load reads FuncGetTasks at call time rather than keeping its own copy.
            FuncGetTasks = funcGetTasks;

            NavigationManager = navigationManager;
            UserMessageManager = userMessageManager;
            ApplicationMessagingService = applicationMessagingService;
            AppointmentMessagingService = appointmentMessagingService;
            ActionInProgressMessagingService = actionInProgressMessagingService;
            CacheMessagingService = cacheMessagingService;

            InterventionService = interventionService;
            InvoiceService = invoiceService;
            InvoiceItemService = invoiceItemService;
            InterventionReportService = interventionReportService;
            InterventionReportItemService = interventionReportItemService;

            UserService = userService;
            ScheduledTaskThumbnailViewModelFactory = scheduledTaskThumbnailViewModelFactory;

            // Assigned through the setter, so the change handler is attached and
            // IsScheduledTasksListIsEmpty starts out true for the empty collection. It is created
            // before the customer and cache handlers are bound, and both of them enumerate or
            // replace the list.
            ScheduledTasksList = new ExtendedObservableCollection<ScheduledTaskThumbnailViewModel>();
            // MinValue marks the list as never loaded. It is the same value that
            // ForceRefreshAtNextDisplay sets.
            NextDateRefresh = DateTime.MinValue;
            // Local time is relabelled as UTC without conversion.
            Date = DateTime.SpecifyKind(DateTime.Now, DateTimeKind.Utc);

            // Date navigation is blocked during a refresh, so a load for one day cannot land while
            // another day is selected.
            DisplayPreviousDateCommand = new Command(() => Date = Date.AddDays(-1), () => IsRefreshing == false);
            // Each step moves Date by exactly one day. The Date setter only raises PropertyChanged
            // and starts no load, so fetching the new day is left to whatever reacts to that
            // change.
            DisplayNextDateCommand = new Command(() => Date = Date.AddDays(1), () => IsRefreshing == false);
            // Loading more is allowed only when no refresh or action is running and the last page
            // has not been reached. The setters of those flags call ChangeCanExecute.
            LoadOnDemandCommand = new Command(LoadOnDemand, () => IsRefreshing == false && IsEndOfList == false && IsActionRunning == false);

            // When read-only mode changes, the binding is refreshed and the app returns home
            // unless the planning view is on top.
            ApplicationMessagingService.BindUpdateReadonlyModeStatus(subscriber, (sender) =>
            {
                // IsReadonly has no backing field and reads a static configuration value on every
                // access. Raising the change here is the only way bindings learn that the mode
                // flipped.
                RaisePropertyChanged(nameof(IsReadonly));

                if (NavigationManager.IsLast<Model.View.IPlanningView>() == false)
                {
                    // The call that returns home runs only when another view sits above the
                    // planning view in the navigation stack.
                    NavigationManager.ShowHome(true);
                }
            });

            // A customer update is applied in place to every intervention thumbnail of that
            // customer, with no reload.
            customerMessagingService.BindCustomerUpdate(subscriber, (sender, arg) =>
            {
                this.ScheduledTasksList
                    .OfType<InterventionThumbnailViewModel>()
                    .Where(x => x.CustomerId == arg.Id)
                    .ForEach(x =>
                    {
                        // The intervention model is updated first with the customer converted to
                        // its intervention form. The thumbnail is then asked to refresh its
                        // displayed values from that updated model.
                        x.Intervention.UpdateCustomer(arg.ToCustomerIntervention());
                        x.UpdateUi();
                    });
            });

            // A cache update message triggers a full CacheRefresh of the shown day.
            CacheMessagingService.BindUpdateCache(subscriber, async (sender) =>
            {
                // With CacheUpdated, IsRefreshing is raised but IsActionRunning is left alone, so
                // other actions stay available while the day reloads.
                await RefreshScheduledTasks(ScheduledTaskRefreshTypeEnum.CacheUpdated);
            });
        }

        /// <summary>
        /// Set after each successful full load to now plus RefreshTimeIntervention, and reset to
        /// MinValue by ForceRefreshAtNextDisplay. For example, a load finishing at 10:00 with a
        /// 15-minute interval gives 10:15. LoadOnDemand leaves it unchanged.
        /// </summary>
        public DateTime NextDateRefresh { get; private set; }

        /// <summary>
        /// Replaced wholesale on each full refresh and appended to by LoadOnDemand. Bindings get a
        /// PropertyChanged for a replacement and a CollectionChanged for edits made in place.
        /// </summary>
        public ExtendedObservableCollection<ScheduledTaskThumbnailViewModel> ScheduledTasksList
        {
            get => _scheduledTasksList;
            // The handler is detached from the old collection so it no longer drives the empty
            // flag, then attached to the new one. The value must not be null.
            set
            {
                // Null only on the very first assignment, from the constructor.
                if (_scheduledTasksList != null)
                {
                    _scheduledTasksList.CollectionChanged -= ScheduledTasksListChanged;
                }

                _scheduledTasksList = value;

                // The handler goes on after the field is updated, so it always follows the
                // instance that ScheduledTasksList now returns.
                _scheduledTasksList.CollectionChanged += ScheduledTasksListChanged;

                // Items that are already in an assigned collection raise no CollectionChanged, so
                // the empty flag is computed here directly. With the fresh empty collections used
                // by the refreshes, it is true at this point.
                IsScheduledTasksListIsEmpty = !_scheduledTasksList.Any();

                RaisePropertyChanged(nameof(ScheduledTasksList));
            }
        }

        /// <summary>
        /// protected set lets a subclass replace the date commands. The IsRefreshing setter calls
        /// ChangeCanExecute on whichever instances are current at that moment.
        /// </summary>
        public ICommand DisplayPreviousDateCommand { get; protected set; }
        public ICommand DisplayNextDateCommand { get; protected set; }
        /// <summary>
        /// Get-only and bound to the virtual LoadOnDemand, so a subclass changes paging behaviour
        /// by overriding that method, not by swapping the command.
        /// </summary>
        public ICommand LoadOnDemandCommand { get; }

        /// <summary>
        /// May be null. AuthorizedActions then yields no rights, and the loader receives null as
        /// its user. StartAppointment and StartUncreatedAppointment read ConnectedUser.Id, so a
        /// user must be set before either of them runs.
        /// </summary>
        public virtual IUser ConnectedUser { get; set; }

        #region IsScheduledTasksListIsEmpty

        private bool _isScheduledTasksListIsEmpty;

        /// <summary>
        /// Kept in step by the ScheduledTasksList setter and the collection change handler, except
        /// on a load error, where it is forced to false. The setter raises a change on every
        /// assignment, even when the value is the same.
        /// </summary>
        public bool IsScheduledTasksListIsEmpty
        {
            get => _isScheduledTasksListIsEmpty;
            private set
            {
                _isScheduledTasksListIsEmpty = value;
                RaisePropertyChanged(nameof(IsScheduledTasksListIsEmpty));
            }
        }

        #endregion IsScheduledTasksListIsEmpty

        #region IsRefreshing

        private bool _isRefreshing;

        /// <summary>
        /// Raised at the start of a typed refresh. It is cleared either on the error branch or in
        /// the finally block of PutNewTasks. Both date commands and LoadOnDemandCommand refuse to
        /// run while it is true.
        /// </summary>
        public bool IsRefreshing
        {
            get => _isRefreshing;
            set
            {
                _isRefreshing = value;
                RaisePropertyChanged(nameof(IsRefreshing));
                // The null-conditional calls let this setter run safely before the constructor has
                // created the commands.
                DisplayPreviousDateCommand?.ChangeCanExecute();
                DisplayNextDateCommand?.ChangeCanExecute();
                LoadOnDemandCommand?.ChangeCanExecute();
            }
        }

        #endregion IsRefreshing

        #region IsActionRunning

        private bool _isActionRunning;

        /// <summary>
        /// Unlike IsRefreshing, this flag gates only LoadOnDemandCommand, so day navigation stays
        /// possible while an action runs. LoadOnDemand raises it for the length of each page load.
        /// </summary>
        public bool IsActionRunning
        {
            get => _isActionRunning;
            set
            {
                _isActionRunning = value;
                RaisePropertyChanged(nameof(IsActionRunning));
                // Only the load-more command is re-evaluated, because the date commands do not
                // read this flag.
                LoadOnDemandCommand?.ChangeCanExecute();
            }
        }

        #endregion IsActionRunning

        #region IsReadonly

        public bool IsReadonly => Resource.Configuration.IsReadonly;

        #endregion IsReadonly

        #region Date

        private DateTime _date;

        /// <summary>
        /// The value is stored with whatever Kind it carries. IsNewScheduledTask compares only the
        /// Date part, and the loader receives the full value.
        /// </summary>
        public DateTime Date
        {
            get => _date;
            set
            {
                _date = value;
                RaisePropertyChanged(nameof(Date));
            }
        }

        #endregion Date

        #region IsError

        private bool _isError;

        /// <summary>
        /// IsError and Error change together. They become true with the loader's message on a Left
        /// result, and false with an empty string after a successful full load. LoadOnDemand
        /// touches neither of them.
        /// </summary>
        public bool IsError
        {
            get => _isError;
            private set
            {
                _isError = value;
                RaisePropertyChanged(nameof(IsError));
            }
        }

        #endregion IsError

        #region Error

        private string _error;

        /// <summary>
        /// Holds the Left text returned by FuncGetTasks, meant to be shown while IsError is true.
        /// </summary>
        public string Error
        {
            get => _error;
            private set
            {
                _error = value;
                RaisePropertyChanged(nameof(Error));
            }
        }

        #endregion Error

        /// <summary>
        /// Returns false when nothing matched or the removal did not happen. A removal raises
        /// CollectionChanged, which updates the empty flag. Event thumbnails are never matched by
        /// this method.
        /// </summary>
        public bool RemoveAppointment(Guid interventionId, Guid? appointmentId)
        {
            // A null appointmentId matches the first thumbnail of the intervention whatever its
            // appointment. Otherwise both the intervention id and the current appointment id must
            // match.
            var item = ScheduledTasksList
                .OfType<InterventionThumbnailViewModel>()
                .FirstOrDefault(x => x.InterventionId == interventionId && (x.Intervention.CurrentAppointment != null && appointmentId != null && x.Intervention.CurrentAppointment.Id == appointmentId || appointmentId == null));

            // Returns false when no thumbnail matches. Only the first match is removed.
            return item != null && ScheduledTasksList.Remove(item);
        }

        /// <summary>
        /// Only event thumbnails are searched, by Event.Id. An id that is not in the list returns
        /// false and changes nothing.
        /// </summary>
        public bool RemoveEvent(Guid eventId)
        {
            var item = ScheduledTasksList
                .OfType<EventThumbnailViewModel>()
                .FirstOrDefault(x => x.Event.Id == eventId);

            return item != null && ScheduledTasksList.Remove(item);
        }

        /// <summary>
        /// Unlike the overload that takes a refresh type, this version neither sets nor clears
        /// IsRefreshing or IsActionRunning and does no connect sync. An exception from the loader
        /// or from a thumbnail's Initialize reaches the caller and leaves the current list as it
        /// was.
        /// </summary>
        public async Task RefreshScheduledTasks()
        {
            // Reset first, so the interval built below always asks for the first page of the day.
            InterventionCountStart = 0;

            // iOS sends a Left interval, so the whole day is asked for in one call with no paging.
            // Other platforms ask for the first page: start at InterventionCountStart, take
            // INTERVENTION_COUNT items (for example start 0, count 5).
            IRight<Tuple<int, int>> interval = Device.RuntimePlatform == Device.iOS
                ? Either.Left<Tuple<int, int>>()
                : Either.Right(new Tuple<int, int>(InterventionCountStart, INTERVENTION_COUNT));

            // Awaited before any UI state changes. The property updates that follow are queued
            // with BeginInvokeOnMainThread because they feed bindings.
            var newTasks =
                await FuncGetTasks(ConnectedUser, Date, interval).RunOnThread();

            // A Left result carries an error message. The list is emptied and paging is stopped,
            // so LoadOnDemand cannot append to a list that failed to load.
            if (newTasks.IsLeft)
            {
                Device.BeginInvokeOnMainThread(() =>
                {
                    // With IsEndOfList true, the LoadOnDemandCommand can-execute check fails, so
                    // no further page is requested after the error.
                    IsEndOfList = true;

                    ScheduledTasksList.Clear();
                    // The empty-list flag is forced to false on error, so the empty-state view
                    // stays off while Error is shown. The CollectionChanged handler raised by
                    // Clear sets it to true first, and this line then overrides it.
                    IsScheduledTasksListIsEmpty = false;

                    IsError = true;
                    // The Left value is the loader's error message. It is shown through Error
                    // while IsError is true.
                    Error = newTasks.L;
                });
            }
            else
            {
                // The end-of-list flag is queued on its own, ahead of the thumbnails, which still
                // have to be created and initialised.
                Device.BeginInvokeOnMainThread(() => IsEndOfList = newTasks.R.IsEndOfload);

                // ToList materialises the view models once. Without it, the deferred Select would
                // call CreateViewModel again on each enumeration, and the items added below would
                // not be the ones that were initialised.
                var newTasksViewModel = newTasks.R.NewScheduledTask
                    .Select(ScheduledTaskThumbnailViewModelFactory.CreateViewModel)
                    .ToList();

                // All thumbnails initialise concurrently. If any Initialize throws, WhenAll
                // rethrows here and the previous list stays in place.
                await Task.WhenAll(newTasksViewModel.Select(x => x.Initialize()));

                Device.BeginInvokeOnMainThread(() =>
                {
                    // A new collection is assigned instead of clearing the old one. The setter
                    // moves the CollectionChanged handler to the new instance and recomputes the
                    // empty flag before the items are added.
                    ScheduledTasksList = new ExtendedObservableCollection<ScheduledTaskThumbnailViewModel>();
                    ScheduledTasksList.AddRange(newTasksViewModel, true);

                    // The list counts as fresh until now plus RefreshTimeIntervention.
                    NextDateRefresh = DateTime.Now.Add(RefreshTimeIntervention);
                    // A successful load clears any earlier error message together with its flag.
                    IsError = false;
                    Error = string.Empty;
                });

                // This path flags no task as new, so CallbackWhenScheduledTasksUpdated is not
                // called: the tasks already seen stay as they are.
            }
        }

        /// <summary>
        /// The steps run in order: set the flags on the main thread, replay and refresh the cache
        /// on Connect, reset paging, fetch, then either show the error or hand the tasks to
        /// PutNewTasks. The refresh type decides whether IsActionRunning is raised and whether the
        /// connect sync runs.
        /// </summary>
        public async Task RefreshScheduledTasks(ScheduledTaskRefreshTypeEnum refreshType)
        {
            Device.BeginInvokeOnMainThread(() =>
            {
                if (IsRefreshing == true)
                    return;

                // Raising IsRefreshing disables the date commands and LoadOnDemandCommand through
                // its setter.
                IsRefreshing = true;

                // Only Connect, Manual and Notify refreshes block other actions through
                // IsActionRunning. Cache refreshes and other types leave it as it is.
                if (refreshType.OneOf(ScheduledTaskRefreshTypeEnum.Connect, ScheduledTaskRefreshTypeEnum.Manual, ScheduledTaskRefreshTypeEnum.Notify))
                {
                    IsActionRunning = true;
                }
            });

            // On connect, requests queued while offline are replayed first, and the whole cache is
            // refreshed after that. Both run before the day is fetched, so the list reflects the
            // server state. The screen is locked for the duration.
            if (refreshType == ScheduledTaskRefreshTypeEnum.Connect)
            {
                // The screen lock is taken before the two cache calls and released after both of
                // them have completed.
                EnableScreenLock();
                await _networkRequestCacheService.TryExecuteAll().RunOnThread();
                await _cacheManagerService.UpdateAll(false).RunOnThread();
                DisableScreenLock();
            }

            // Paging restarts at zero on every full refresh. LoadOnDemand then advances from here.
            InterventionCountStart = 0;

            // Same interval rule as the parameterless refresh: no interval on iOS, otherwise a
            // page of INTERVENTION_COUNT starting at InterventionCountStart.
            IRight<Tuple<int, int>> interval = Device.RuntimePlatform == Device.iOS
                ? Either.Left<Tuple<int, int>>()
                : Either.Right(new Tuple<int, int>(InterventionCountStart, INTERVENTION_COUNT));

            // The fetch uses Date as it stands at this point, after any connect sync, which can
            // take a while.
            var newTasks = await FuncGetTasks(ConnectedUser, Date, interval).RunOnThread();

            if (newTasks.IsLeft)
            {
                Device.BeginInvokeOnMainThread(() =>
                {
                    IsEndOfList = true;

                    ScheduledTasksList.Clear();
                    // Same override as in the parameterless refresh. IsRefreshing is reset here
                    // because this branch never reaches PutNewTasks, whose finally block would
                    // otherwise clear it.
                    IsScheduledTasksListIsEmpty = false;

                    // Error carries the loader's message, as in the parameterless refresh.
                    IsError = true;
                    Error = newTasks.L;

                    IsRefreshing = false;
                });
            }
            else
            {
                // Queued before PutNewTasks runs, so the flag is set even if building the
                // thumbnails fails afterwards.
                Device.BeginInvokeOnMainThread(() => IsEndOfList = newTasks.R.IsEndOfload);

                // PutNewTasks owns the reset of IsRefreshing and IsActionRunning on this branch.
                await PutNewTasks(newTasks.R.NewScheduledTask, refreshType);
            }
        }

        /// <summary>
        /// Returns the user's list as given when a user is connected, and a new empty list on each
        /// read otherwise. The action builders below rely on it for every rights check.
        /// </summary>
        protected IList<UserAuthorizedActionEnum> AuthorizedActions
        {
            get
            {
                // With no connected user there are no rights, so every rights check fails.
                return (ConnectedUser != null) ? ConnectedUser.AuthorizedActions : new List<UserAuthorizedActionEnum>();
            }
        }

        /// <summary>
        /// MinValue makes the next display treat the list as expired and reload it.
        /// </summary>
        public void ForceRefreshAtNextDisplay()
        {
            // Clear raises CollectionChanged, so IsScheduledTasksListIsEmpty turns true at once.
            // The list stays empty until the next load fills it.
            ScheduledTasksList.Clear();
            NextDateRefresh = DateTime.MinValue;
        }

        #region Thumbnails

        /// <summary>
        /// The loader's interval is Left for no paging, or Right with a (start, count) pair. Its
        /// result is Left with an error message, or Right with IsEndOfload and the tasks for that
        /// day or page.
        /// </summary>
        protected Func<IUser, DateTime, IRight<Tuple<int, int>>, Task<IEither<string, (bool IsEndOfload, IList<IScheduledTask> NewScheduledTask)>>> FuncGetTasks { get; set; }

        /// <summary>
        /// Used as a sort key. An intervention thumbnail needs a current appointment, and unknown
        /// types sort first with DateTime.MinValue.
        /// </summary>
        protected DateTime SortTaskByStartDateTime(ScheduledTaskThumbnailViewModel taskViewModel)
        {
            // Example: an event starting at 09:00 sorts before an intervention whose current
            // appointment starts at 10:30, and a thumbnail of any other type sorts ahead of both.
            return taskViewModel switch
            {
                InterventionThumbnailViewModel x => x.Intervention.CurrentAppointment.StartDateTime,
                EventThumbnailViewModel x => x.Event.StartDateTime,
                _ => DateTime.MinValue
            };
        }

        /// <summary>
        /// Set by a subclass. It is called only from PutNewTasks, with one (id, IsNew) entry per
        /// intervention or event thumbnail and the day being shown.
        /// </summary>
        protected Action<IList<IScheduledTaskNewed>, DateTime> CallbackWhenScheduledTasksUpdated { get; set; }

        /// <summary>
        /// Same rule as NewTodoTasksNotifier: once the list of this day has been shown, a task is
        /// new when it was not in it, or was in it still marked new. Before that, nothing is new.
        /// </summary>
        private bool IsNewScheduledTask(ScheduledTaskThumbnailViewModel task)
        {
            // Thumbnail types other than intervention and event get a null id, so they never count
            // as new.
            Guid? id = task switch
            {
                InterventionThumbnailViewModel m => m.InterventionId,
                EventThumbnailViewModel m => m.Event.Id,
                _ => null
            };

            // Example: with the notifier's CurrentDate and Date both on the 12th, an id missing
            // from CurrentTodoTasks gives null and counts as new. An entry with IsNew true also
            // counts, and one with IsNew false does not. With Date on the 13th, every task gives
            // false.
            return id.HasValue
                   && NewTodoTasksNotifier.CurrentDate.Date == Date.Date
                   && NewTodoTasksNotifier.CurrentTodoTasks.FirstOrDefault(y => y.Id == id.Value) is null or { IsNew: true };
        }

        /// <summary>
        /// Used only by the typed refresh. It builds the thumbnails, optionally flags new ones,
        /// swaps them into a new collection, reports them to CallbackWhenScheduledTasksUpdated and
        /// marks the load as fresh. The finally block then releases the flags whatever happened.
        /// </summary>
        private async Task PutNewTasks(IEnumerable<IScheduledTask> newTasks, ScheduledTaskRefreshTypeEnum refreshType)
        {
            try
            {
                var newTasksViewModel = newTasks
                    .Select(ScheduledTaskThumbnailViewModelFactory.CreateViewModel)
                    .ToList();

                // Every thumbnail is initialised in parallel before it is shown. An exception here
                // skips the list update but still reaches the finally block.
                await Task.WhenAll(newTasksViewModel.Select(x => x.Initialize()));

                // The new-task flag is set only when the subclass passes
                // shouldFlagNewScheduledTask. It is set after Initialize, so it uses the ids
                // loaded during initialisation.
                if (_shouldFlagNewScheduledTask)
                {
                    // SetAsNew runs before the thumbnails enter the list, so they are shown
                    // already flagged. It also runs before the callback, so the IsNew values
                    // reported there include these flags.
                    newTasksViewModel
                        .Where(IsNewScheduledTask)
                        .ForEach(x => x.SetAsNew());
                }

                Device.BeginInvokeOnMainThread(() =>
                {
                    // Replaced rather than cleared, for the same reason as in
                    // RefreshScheduledTasks. The setter must run so the change handler follows the
                    // new collection.
                    ScheduledTasksList = new ExtendedObservableCollection<ScheduledTaskThumbnailViewModel>();
                    ScheduledTasksList.AddRange(newTasksViewModel, false);
                });

                // The callback is invoked directly, not through BeginInvokeOnMainThread, so it
                // runs on whatever thread the preceding await resumed on.
                if (CallbackWhenScheduledTasksUpdated != null)
                {
                    // Each thumbnail becomes an (id, IsNew) pair for the callback. Interventions
                    // use InterventionId and events use Event.Id. Any other view model type maps
                    // to null and is filtered out.
                    var newTasksNewed = newTasksViewModel
                        .Select(x => x switch {
                            InterventionThumbnailViewModel m => new ScheduledTaskNewed(m.InterventionId, m.IsNew),
                            EventThumbnailViewModel m        => new ScheduledTaskNewed(m.Event.Id, m.IsNew),
                            _                                => null as ScheduledTaskNewed
                        })
                        .Where(x => x != null)
                        .ToList<IScheduledTaskNewed>();

                    // Example: an intervention thumbnail flagged new and an event thumbnail not
                    // flagged give [(intervention id, true), (event id, false)] together with
                    // Date.
                    CallbackWhenScheduledTasksUpdated(newTasksNewed, Date);
                }

                // Freshness and error state are updated only after the list and the callback, and
                // only if nothing above threw.
                Device.BeginInvokeOnMainThread(() =>
                {
                    NextDateRefresh = DateTime.Now.Add(RefreshTimeIntervention);
                    IsError = false;
                    Error = string.Empty;
                });
            }
            finally
            {
                // This runs on success and on exception alike, so the refresh and action flags are
                // always released. It uses the same refresh types as the set, so IsActionRunning
                // is cleared only by the types that raised it.
                Device.BeginInvokeOnMainThread(() =>
                {
                    // Clearing IsRefreshing re-enables the date commands. Together with
                    // IsActionRunning, it also re-enables the load-more command.
                    IsRefreshing = false;

                    if (refreshType.OneOf(ScheduledTaskRefreshTypeEnum.Connect, ScheduledTaskRefreshTypeEnum.Manual, ScheduledTaskRefreshTypeEnum.Notify))
                    {
                        IsActionRunning = false;
                    }
                });
            }
        }

        #endregion Thumbnails

        #region Action

        /// <summary>
        /// Starts the intervention's current appointment at the current time. Returns true on
        /// success and on any conflict the server described. Returns false, after an alert, when
        /// the request failed or a conflict carried no intervention.
        /// </summary>
        protected async Task<bool> StartAppointment(IIntervention intervention)
        {
            // One timestamp is taken and used for both the server call and the local model, so the
            // two agree.
            var startDateTime = DateTime.Now;

            (RequestResultEnum Result, IRight<InterventionConflictJson>) result =
                await _appointmentService.Start(intervention, ConnectedUser.Id, startDateTime);

            switch (result.Result)
            {
                case RequestResultEnum.Success:
                    // The local model changes only after the server has accepted the start.
                    intervention.CurrentAppointment.Start(startDateTime);
                    intervention.UpdateStatus(InterventionStatusEnum.OnGoing);
                    // The intervention and its appointment are written to the cache in parallel.
                    // ConfigureAwait(false) lets the rest of the method continue away from the UI
                    // thread.
                    await Task.WhenAll(
                        InterventionService.UpdateCache(intervention.ToRaw()),
                        _appointmentService.UpdateCache(intervention.CurrentAppointment)
                        ).ConfigureAwait(false);

                    // The Activity view is requested because the appointment is now running.
                    CacheMessagingService.OnRefreshCache(this, PlanningViewEnum.Activity);
                    return true;

                // Conflict: the server returns the current intervention. Its intervention, custom
                // fields, appointments, attachments and equipments all overwrite the local cache
                // before the user is told why the action did not apply.
                case RequestResultEnum.Conflict when result.Item2.IsRight:
                    // The server's copy replaces the cached intervention and each of its child
                    // collections, each child mapped to raw form with the intervention id. The
                    // IIntervention passed in is not changed on this branch.
                    await Task.WhenAll(
                        InterventionService.UpdateCache(result.Item2.R.ToRaw()),
                        _customFieldService.UpdateCache(result.Item2.R.ToCustomFieldsRaw()),
                        _appointmentService.UpdateCache(result.Item2.R.Appointments.Select(a => a.ToRaw(result.Item2.R.Id))),
                        _attachmentService.UpdateCache(result.Item2.R.Attachments.Select(a => a.ToRaw(result.Item2.R.Id))),
                        _equipmentService.UpdateCache(result.Item2.R.Equipments.Select(e => e.ToRaw(result.Item2.R.Id)))
                        ).ConfigureAwait(false);

                    // Stays false unless the server shows the intervention occurring with this
                    // appointment present and occurring, which means the start did take effect.
                    bool isSuccess = false;

                    switch (InterventionStatusHelper.ToEnum(result.Item2.R.Status.Value))
                    {
                        // These three statuses mean the intervention is already finished, so a
                        // start can no longer apply.
                        case InterventionStatusEnum.Paid:
                        case InterventionStatusEnum.Processed:
                        case InterventionStatusEnum.WaitingForPayment:
                            await UserMessageManager.Dialog.DisplayAlert(ActionStartTheAppointment, InterventionCurrentlyEnded, Ok);
                            break;

                        case InterventionStatusEnum.Cancelled:
                            // A cancelled intervention cannot be started, so the user gets the
                            // cancelled message.
                            await UserMessageManager.Dialog.DisplayAlert(ActionStartTheAppointment, InterventionCurrentlyCancelled, Ok);
                            break;

                        case InterventionStatusEnum.OnGoing:
                            // The appointment exists but in another state, so the start was
                            // interrupted by the appointment's status. Without this check the next
                            // branch would treat it as a success.
                            if (result.Item2.R.Appointments.Any(a => a.Id == intervention.CurrentAppointment.Id.ToString() && AppointmentStatusHelper.ToEnum(a.Status.Value) != AppointmentStatusEnum.Started))
                            {
                                await UserMessageManager.Dialog.DisplayAlert(ActionStartTheAppointment, StartAppointmentIsInterruptedDueToStatusAppointment, Ok);
                            }
                            else if (!result.Item2.R.Appointments.Any(a => a.Id == intervention.CurrentAppointment.Id.ToString()))
                            {
                                // The appointment is absent from the server's list, so the message
                                // points at the intervention's state.
                                await UserMessageManager.Dialog.DisplayAlert(ActionStartTheAppointment, StartAppointmentIsInterruptedDueToStatusIntervention, Ok);
                            }
                            else
                            {
                                // The appointment is present and Started on the server, so the
                                // start is in effect despite the conflict.
                                isSuccess = true;
                            }
                            break;

                        default:
                            // For any other intervention status, the message depends on whether
                            // this appointment is still known to the server.
                            if (result.Item2.R.Appointments.Any(a => a.Id == intervention.CurrentAppointment.Id.ToString()))
                            {
                                await UserMessageManager.Dialog.DisplayAlert(ActionStartTheAppointment, StartAppointmentIsInterruptedDueToStatusAppointment, Ok);
                            }
                            else
                            {
                                await UserMessageManager.Dialog.DisplayAlert(ActionStartTheAppointment, StartAppointmentIsInterruptedDueToStatusIntervention, Ok);
                            }
                            break;
                    }

                    // A conflict that still ended in the expected state opens the activity view.
                    // Otherwise the planning is refreshed for replanification.
                    CacheMessagingService.OnRefreshCache(this, isSuccess ? PlanningViewEnum.Activity : PlanningViewEnum.Replanification);

                    // A handled conflict returns true even when the action did not apply. Only a
                    // failed request returns false.
                    return true;

                // Any other result, including a conflict with no intervention payload, is reported
                // as a plain failure.
                default:
                    // Covers every result other than Success and a Conflict that carries an
                    // intervention.
                    await UserMessageManager.Dialog.DisplayAlert(ActionStartTheAppointment, StartAppointmentFailed, Ok);
                    return false;
            }
        }

        /// <summary>
        /// Builds a new appointment and starts it in one request. Return rule as in
        /// StartAppointment: true on success or a described conflict, false after an alert on
        /// failure.
        /// </summary>
        protected async Task<bool> StartUncreatedAppointment(IIntervention intervention)
        {
            var startDateTime = DateTime.Now;

            // A new appointment is built locally with a fresh id. It starts now, lasts two hours,
            // is already executed from now and is marked started. Its id is used below to find it
            // in a conflict response.
            var appointment = new AppointmentModel(
                Guid.NewGuid(),
                intervention.Id,
                ConnectedUser.Id,
                startDateTime,
                startDateTime.AddHours(2),
                startDateTime,
                null,
                AppointmentStatusEnum.Started,
                Model.Appointment.ScheduleType.AppointmentScheduleTypeEnum.FixedHour,
                Model.Appointment.StartingPoint.AppointmentStartingPointEnum.NotSpecified,
                null,
                null);

            (RequestResultEnum Result, IRight<InterventionConflictJson>) result = await InterventionService
                .CreateAndStartAppointment(intervention, appointment)
                .RunOnThread();

            switch (result.Result)
            {
                case RequestResultEnum.Success:
                    // On success the intervention becomes OnGoing and the locally built
                    // appointment is attached as started. The cache then receives that same
                    // appointment object.
                    intervention.UpdateStatus(InterventionStatusEnum.OnGoing);
                    intervention.AddAppointmentStarted(appointment);
                    await Task.WhenAll(
                        InterventionService.UpdateCache(intervention.ToRaw()),
                        _appointmentService.UpdateCache(appointment)
                        ).ConfigureAwait(false);

                    // As with a normal start, the Activity view is requested.
                    CacheMessagingService.OnRefreshCache(this, PlanningViewEnum.Activity);
                    return true;

                case RequestResultEnum.Conflict when result.Item2.IsRight:
                    await Task.WhenAll(
                        InterventionService.UpdateCache(result.Item2.R.ToRaw()),
                        _customFieldService.UpdateCache(result.Item2.R.ToCustomFieldsRaw()),
                        _appointmentService.UpdateCache(result.Item2.R.Appointments.Select(a => a.ToRaw(result.Item2.R.Id))),
                        _attachmentService.UpdateCache(result.Item2.R.Attachments.Select(a => a.ToRaw(result.Item2.R.Id))),
                        _equipmentService.UpdateCache(result.Item2.R.Equipments.Select(e => e.ToRaw(result.Item2.R.Id)))
                        ).ConfigureAwait(false);

                    bool isSuccess = false;

                    // Conflict handling mirrors StartAppointment, but appointments are matched by
                    // the new local id, since that id was created just above.
                    switch (InterventionStatusHelper.ToEnum(result.Item2.R.Status.Value))
                    {
                        case InterventionStatusEnum.Paid:
                        case InterventionStatusEnum.Processed:
                        case InterventionStatusEnum.WaitingForPayment:
                            // The alerts in this method use ActionStartAnAppointment as their
                            // title, except the two OnGoing alerts below.
                            await UserMessageManager.Dialog.DisplayAlert(ActionStartAnAppointment, InterventionCurrentlyEnded, Ok);
                            break;

                        case InterventionStatusEnum.Cancelled:
                            await UserMessageManager.Dialog.DisplayAlert(ActionStartAnAppointment, InterventionCurrentlyCancelled, Ok);
                            break;

                        case InterventionStatusEnum.OnGoing:
                            // Matched by the locally generated appointment id, compared as a
                            // string because the conflict JSON carries string ids.
                            if (result.Item2.R.Appointments.Any(a => a.Id == appointment.Id.ToString() && AppointmentStatusHelper.ToEnum(a.Status.Value) != AppointmentStatusEnum.Started))
                            {
                                await UserMessageManager.Dialog.DisplayAlert(ActionStartTheAppointment, StartAppointmentIsInterruptedDueToStatusAppointment, Ok);
                            }
                            else if (!result.Item2.R.Appointments.Any(a => a.Id == appointment.Id.ToString()))
                            {
                                await UserMessageManager.Dialog.DisplayAlert(ActionStartTheAppointment, StartAppointmentIsInterruptedDueToStatusIntervention, Ok);
                            }
                            else
                            {
                                // The server holds the new appointment as Started, so the
                                // create-and-start took effect.
                                isSuccess = true;
                            }
                            break;

                        default:
                            // Present in any other intervention status means the appointment's own
                            // state stopped the start. Absent means the intervention's state did.
                            if (result.Item2.R.Appointments.Any(a => a.Id == appointment.Id.ToString()))
                            {
                                await UserMessageManager.Dialog.DisplayAlert(ActionStartAnAppointment, StartAppointmentIsInterruptedDueToStatusAppointment, Ok);
                            }
                            else
                            {
                                await UserMessageManager.Dialog.DisplayAlert(ActionStartAnAppointment, StartAppointmentIsInterruptedDueToStatusIntervention, Ok);
                            }
                            break;
                    }

                    CacheMessagingService.OnRefreshCache(this, isSuccess ? PlanningViewEnum.Activity : PlanningViewEnum.Replanification);

                    return true;

                default:
                    // Shown for any failed request, including a conflict without a payload.
                    await UserMessageManager.Dialog.DisplayAlert(ActionStartAnAppointment, StartAppointmentFailed, Ok);
                    return false;
            }
        }

        /// <summary>
        /// Ends the current appointment at the current time and sets the intervention status from
        /// the appointments that remain. True on success or a described conflict, false after an
        /// alert on failure.
        /// </summary>
        protected async Task<bool> EndAppointment(IIntervention intervention)
        {
            var endDateTime = DateTime.Now;

            (RequestResultEnum Result, IRight<InterventionConflictJson>) result =
                await _appointmentService.End(intervention, endDateTime).RunOnThread();

            switch (result.Result)
            {
                case RequestResultEnum.Success:
                    // The current appointment is ended locally first, so the counts below no
                    // longer see it as started.
                    intervention.EndAppointment(endDateTime);

                    // The intervention status after the end follows the remaining appointments. It
                    // is OnGoing if any is started or on break, else Planned if any
                    // is planned, else ToSchedule.
                    if (intervention.AllAppointments.Count(a => a.Status.OneOf(AppointmentStatusEnum.Started, AppointmentStatusEnum.OnBreak)) > 0)
                    {
                        // Example: after the end, appointments Ended and Planned give Planned, a
                        // single Ended appointment gives ToSchedule, and another appointment
                        // OnBreak keeps OnGoing.
                        intervention.UpdateStatus(InterventionStatusEnum.OnGoing);
                    }
                    else if (intervention.AllAppointments.Count(a => a.Status == AppointmentStatusEnum.Planned) > 0)
                    {
                        intervention.UpdateStatus(InterventionStatusEnum.Planned);
                    }
                    else
                    {
                        intervention.UpdateStatus(InterventionStatusEnum.ToSchedule);
                    }

                    // Only the intervention and its current appointment are cached. Other
                    // appointments are not rewritten here.
                    await Task.WhenAll(
                        InterventionService.UpdateCache(intervention.ToRaw()),
                        _appointmentService.UpdateCache(intervention.CurrentAppointment)
                        ).ConfigureAwait(false);

                    // A successful end opens customer information rather than the activity view.
                    CacheMessagingService.OnRefreshCache(this, PlanningViewEnum.CustomerInformation);
                    return true;

                case RequestResultEnum.Conflict when result.Item2.IsRight:
                    await Task.WhenAll(
                        InterventionService.UpdateCache(result.Item2.R.ToRaw()),
                        _customFieldService.UpdateCache(result.Item2.R.ToCustomFieldsRaw()),
                        _appointmentService.UpdateCache(result.Item2.R.Appointments.Select(a => a.ToRaw(result.Item2.R.Id))),
                        _attachmentService.UpdateCache(result.Item2.R.Attachments.Select(a => a.ToRaw(result.Item2.R.Id))),
                        _equipmentService.UpdateCache(result.Item2.R.Equipments.Select(e => e.ToRaw(result.Item2.R.Id)))
                        ).ConfigureAwait(false);

                    bool isSuccess = false;

                    // There is no OnGoing case here. Every status that is neither finished nor
                    // cancelled goes to the appointment check in default.
                    switch (InterventionStatusHelper.ToEnum(result.Item2.R.Status.Value))
                    {
                        case InterventionStatusEnum.Paid:
                        case InterventionStatusEnum.Processed:
                        case InterventionStatusEnum.WaitingForPayment:
                            await UserMessageManager.Dialog.DisplayAlert(ActionEndOfAppointment, InterventionCurrentlyEnded, Ok);
                            break;

                        case InterventionStatusEnum.Cancelled:
                            await UserMessageManager.Dialog.DisplayAlert(ActionEndOfAppointment, InterventionCurrentlyCancelled, Ok);
                            break;
                        default:
                            // For an end, success means the appointment is present with status
                            // Finished. Any other status on it means the end was interrupted.
                            if (result.Item2.R.Appointments.Any(a => a.Id == intervention.CurrentAppointment.Id.ToString() && AppointmentStatusHelper.ToEnum(a.Status.Value) != AppointmentStatusEnum.Ended))
                            {
                                await UserMessageManager.Dialog.DisplayAlert(ActionEndOfAppointment, EndAppointmentIsInterruptedDueToStatusAppointment, Ok);
                            }
                            else if (!(result.Item2.R.Appointments.Any(a => a.Id == intervention.CurrentAppointment.Id.ToString())))
                            {
                                // The appointment is missing on the server, so the intervention's
                                // state is blamed.
                                await UserMessageManager.Dialog.DisplayAlert(ActionEndOfAppointment, EndAppointmentIsInterruptedDueToStatusIntervention, Ok);
                            }
                            else
                            {
                                // The appointment is present and Ended on the server, so the end
                                // took effect.
                                isSuccess = true;
                            }
                            break;
                    }

                    // A confirmed end opens customer information, the same view as the direct
                    // success path.
                    CacheMessagingService.OnRefreshCache(this, isSuccess ? PlanningViewEnum.CustomerInformation : PlanningViewEnum.Replanification);

                    return true;

                default:
                    // Shown for a failed request, or a conflict the server sent with no
                    // intervention.
                    await UserMessageManager.Dialog.DisplayAlert(ActionEndOfAppointment, EndAppointmentFailed, Ok);
                    return false;
            }
        }

        /// <summary>
        /// Ends the current appointment and attaches appointment as a new one, through
        /// BackToPlanned. Returns true on success and on any described conflict. No conflict
        /// outcome flag is kept: the refresh always targets Replanification.
        /// </summary>
        protected async Task<bool> NewAnotherAppointment(IIntervention intervention, IAppointment appointment)
        {
            // The same timestamp goes to the server and to the local EndAppointment call.
            var endDateTime = DateTime.Now;

            (RequestResultEnum Result, IRight<InterventionConflictJson>) result = await InterventionService
                .BackToPlanned(intervention, appointment, endDateTime)
                .RunOnThread();

            switch (result.Result)
            {
                case RequestResultEnum.Success:
                    // The current appointment is ended before the new one is attached. Otherwise
                    // NewAppointment would work against the still-running appointment.
                    intervention.EndAppointment(endDateTime);

                    intervention.NewAppointment(appointment);

                    // Example: with no other appointment started or on break, the intervention
                    // becomes Planned. There is no ToSchedule branch, because the new appointment
                    // has just been added.
                    if (intervention.AllAppointments.Count(a => a.Status.OneOf(AppointmentStatusEnum.Started, AppointmentStatusEnum.OnBreak)) > 0)
                    {
                        intervention.UpdateStatus(InterventionStatusEnum.OnGoing);
                    }
                    else
                    {
                        intervention.UpdateStatus(InterventionStatusEnum.Planned);
                    }

                    // Three parallel writes: the intervention, its CurrentAppointment as it stands
                    // after NewAppointment, and the appointment passed in.
                    await Task.WhenAll(
                        InterventionService.UpdateCache(intervention.ToRaw()),
                        _appointmentService.UpdateCache(intervention.CurrentAppointment),
                        _appointmentService.UpdateCache(appointment)
                        ).ConfigureAwait(false);

                    // Replanification is requested on success as well as after a conflict.
                    CacheMessagingService.OnRefreshCache(this, PlanningViewEnum.Replanification);
                    return true;

                case RequestResultEnum.Conflict when result.Item2.IsRight:
                    await Task.WhenAll(
                        InterventionService.UpdateCache(result.Item2.R.ToRaw()),
                        _customFieldService.UpdateCache(result.Item2.R.ToCustomFieldsRaw()),
                        _appointmentService.UpdateCache(result.Item2.R.Appointments.Select(a => a.ToRaw(result.Item2.R.Id))),
                        _attachmentService.UpdateCache(result.Item2.R.Attachments.Select(a => a.ToRaw(result.Item2.R.Id))),
                        _equipmentService.UpdateCache(result.Item2.R.Equipments.Select(e => e.ToRaw(result.Item2.R.Id)))
                        ).ConfigureAwait(false);

                    switch (InterventionStatusHelper.ToEnum(result.Item2.R.Status.Value))
                    {
                        case InterventionStatusEnum.Paid:
                        case InterventionStatusEnum.Processed:
                        case InterventionStatusEnum.WaitingForPayment:
                            await UserMessageManager.Dialog.DisplayAlert(ActionScheduleNewAppointment, InterventionCurrentlyEnded, Ok);
                            break;

                        case InterventionStatusEnum.Cancelled:
                            await UserMessageManager.Dialog.DisplayAlert(ActionScheduleNewAppointment, InterventionCurrentlyCancelled, Ok);
                            break;

                        // In these statuses a planned new appointment counts as applied, so no
                        // message is shown. The view is refreshed for replanification either way.
                        case InterventionStatusEnum.Planned:
                        case InterventionStatusEnum.OnGoing:
                            if (result.Item2.R.Appointments.Any(a => a.Id == appointment.Id.ToString() && AppointmentStatusHelper.ToEnum(a.Status.Value) != AppointmentStatusEnum.Planned))
                            {
                                await UserMessageManager.Dialog.DisplayAlert(ActionScheduleNewAppointment, NewAppointmentIsInterruptedDueToStatusAppointment, Ok);
                            }
                            else if (!result.Item2.R.Appointments.Any(a => a.Id == appointment.Id.ToString()))
                            {
                                // The new appointment is missing entirely, so the intervention's
                                // state refused it. When it is present and Planned, no alert is
                                // shown.
                                await UserMessageManager.Dialog.DisplayAlert(ActionScheduleNewAppointment, NewAppointmentIsInterruptedDueToStatusIntervention, Ok);
                            }
                            break;

                        default:
                            if (result.Item2.R.Appointments.Any(a => a.Id == appointment.Id.ToString()))
                            {
                                // For other intervention statuses, a present appointment is blamed
                                // on its own state and a missing one on the intervention.
                                await UserMessageManager.Dialog.DisplayAlert(ActionScheduleNewAppointment, NewAppointmentIsInterruptedDueToStatusAppointment, Ok);
                            }
                            else
                            {
                                await UserMessageManager.Dialog.DisplayAlert(ActionScheduleNewAppointment, NewAppointmentIsInterruptedDueToStatusIntervention, Ok);
                            }
                            break;
                    }

                    // Unlike the start and end actions, the requested view is the same whatever
                    // the conflict outcome.
                    CacheMessagingService.OnRefreshCache(this, PlanningViewEnum.Replanification);

                    return true;

                default:
                    // The only path that returns false.
                    await UserMessageManager.Dialog.DisplayAlert(ActionScheduleNewAppointment, NewAppointmentFailed, Ok);
                    return false;
            }
        }

        /// <summary>
        /// Returns Right(true) when the intervention is ended or already past that point,
        /// Right(false) when a conflict blocked it, and Left when the request failed. No
        /// OnRefreshCache message is sent on any branch.
        /// </summary>
        protected async Task<IRight<bool>> EndIntervention(IIntervention intervention)
        {
            var endDateTime = DateTime.Now;

            (RequestResultEnum Result, IRight<InterventionConflictJson>) result = await InterventionService
                .BecomesWaitingForPayment(intervention, endDateTime)
                .RunOnThread();

            // Result values other than Success and a Conflict with an intervention fall to the
            // default branch and return Left.
            switch (result.Result)
            {
                case RequestResultEnum.Success:
                    // The current appointment ends at the same moment the server was given.
                    intervention.EndAppointment(endDateTime);

                    // Ending the intervention keeps it OnGoing while another appointment is
                    // still running or interrupted. Only when none remain are the planned ones
                    // cancelled and payment awaited.
                    if (intervention.AllAppointments.Count(a => a.Status.OneOf(AppointmentStatusEnum.Started, AppointmentStatusEnum.OnBreak)) > 0)
                    {
                        intervention.UpdateStatus(InterventionStatusEnum.OnGoing);
                    }
                    else
                    {
                        // Planned appointments that remain are cancelled before the status becomes
                        // WaitingForPayment.
                        intervention.CancelAllPlannedAppointments();
                        intervention.UpdateStatus(InterventionStatusEnum.WaitingForPayment);
                    }

                    // Every appointment is written back, not only the current one, because the end
                    // and the planned cancel above may change several appointments.
                    await Task.WhenAll(
                        InterventionService.UpdateCache(intervention.ToRaw()),
                        _appointmentService.UpdateCache(intervention.AllAppointments.Select(a => a.ToRaw()))
                        ).ConfigureAwait(false);

                    return Either.Right(true);

                case RequestResultEnum.Conflict when result.Item2.IsRight:
                    await Task.WhenAll(
                        InterventionService.UpdateCache(result.Item2.R.ToRaw()),
                        _customFieldService.UpdateCache(result.Item2.R.ToCustomFieldsRaw()),
                        _appointmentService.UpdateCache(result.Item2.R.Appointments.Select(a => a.ToRaw(result.Item2.R.Id))),
                        _attachmentService.UpdateCache(result.Item2.R.Attachments.Select(a => a.ToRaw(result.Item2.R.Id))),
                        _equipmentService.UpdateCache(result.Item2.R.Equipments.Select(e => e.ToRaw(result.Item2.R.Id)))
                        ).ConfigureAwait(false);

                    bool isSuccess = false;

                    // For an end-of-intervention conflict, any finished or billing status already
                    // means the goal is reached, so it counts as success with no alert.
                    switch (InterventionStatusHelper.ToEnum(result.Item2.R.Status.Value))
                    {
                        case InterventionStatusEnum.Paid:
                        case InterventionStatusEnum.Processed:
                        case InterventionStatusEnum.WaitingForPayment:
                            isSuccess = true;
                            break;

                        case InterventionStatusEnum.Cancelled:
                            // A cancelled intervention can no longer be ended.
                            await UserMessageManager.Dialog.DisplayAlert(ActionEndOfIntervention, InterventionCurrentlyCancelled, Ok);
                            break;

                        default:
                            // Any other status, such as Planned or OnGoing, means the end did not
                            // apply.
                            await UserMessageManager.Dialog.DisplayAlert(ActionEndOfIntervention, EndInterventionIsInterrupted, Ok);
                            break;
                    }

                    // Right(false) means the conflict was handled but the intervention is not
                    // ended. Left means the request failed outright.
                    return Either.Right(isSuccess);

                default:
                    await UserMessageManager.Dialog.DisplayAlert(ActionEndOfIntervention, EndInterventionFailed, Ok);
                    return Either.Left<bool>();
            }
        }

        /// <summary>
        /// Cancels the whole intervention. The two optional flags are passed to the service
        /// unchanged. Returns true on success or a described conflict, and false after an alert on
        /// failure.
        /// </summary>
        protected async Task<bool> CancelIntervention(IIntervention intervention, bool? extendDeadlineContract = null, bool? disableRelaunchContract = null)
        {
            (RequestResultEnum Result, IRight<InterventionConflictJson>) result = await InterventionService
                .Cancel(intervention, extendDeadlineContract, disableRelaunchContract)
                .RunOnThread();

            switch (result.Result)
            {
                case RequestResultEnum.Success:
                    // The cache is updated before the in-memory model. The cache call receives the
                    // intervention while its planned appointments are still uncancelled.
                    await _appointmentService.CancelAllPlannedAppointmentsInCache(intervention);
                    // The local model is then brought to Cancelled, and only the intervention is
                    // written back to the cache.
                    intervention.CancelAllPlannedAppointments();
                    intervention.UpdateStatus(InterventionStatusEnum.Cancelled);
                    await InterventionService.UpdateCache(intervention.ToRaw()).ConfigureAwait(false);

                    // A cancelled intervention is sent to replanification.
                    CacheMessagingService.OnRefreshCache(this, PlanningViewEnum.Replanification);
                    return true;

                case RequestResultEnum.Conflict when result.Item2.IsRight:
                    await Task.WhenAll(
                        InterventionService.UpdateCache(result.Item2.R.ToRaw()),
                        _customFieldService.UpdateCache(result.Item2.R.ToCustomFieldsRaw()),
                        _appointmentService.UpdateCache(result.Item2.R.Appointments.Select(a => a.ToRaw(result.Item2.R.Id))),
                        _attachmentService.UpdateCache(result.Item2.R.Attachments.Select(a => a.ToRaw(result.Item2.R.Id))),
                        _equipmentService.UpdateCache(result.Item2.R.Equipments.Select(e => e.ToRaw(result.Item2.R.Id)))
                        ).ConfigureAwait(false);

                    switch (InterventionStatusHelper.ToEnum(result.Item2.R.Status.Value))
                    {
                        case InterventionStatusEnum.Paid:
                        case InterventionStatusEnum.Processed:
                        case InterventionStatusEnum.WaitingForPayment:
                            // An ended intervention can no longer be cancelled, so the user is
                            // told it is finished.
                            await UserMessageManager.Dialog.DisplayAlert(ActionCancelIntervention, InterventionCurrentlyEnded, Ok);
                            break;

                        // Already cancelled on the server is the wanted outcome, so no alert is
                        // shown.
                        case InterventionStatusEnum.Cancelled:
                            break;

                        default:
                            // Any status other than finished or cancelled means the cancel did not
                            // apply.
                            await UserMessageManager.Dialog.DisplayAlert(ActionCancelIntervention, CancelInterventionIsInterrupted, Ok);
                            break;
                    }

                    CacheMessagingService.OnRefreshCache(this, PlanningViewEnum.Replanification);

                    return true;

                default:
                    await UserMessageManager.Dialog.DisplayAlert(ActionCancelIntervention, CancelInterventionFailed, Ok);
                    return false;
            }
        }

        /// <summary>
        /// Cancels every appointment of the intervention but keeps the intervention itself, which
        /// goes back to ToSchedule. Same return rule as CancelIntervention.
        /// </summary>
        protected async Task<bool> CancelAllAppointments(IIntervention intervention)
        {
            (RequestResultEnum Result, IRight<InterventionConflictJson>) result = await InterventionService
                .CancelAllAppointments(intervention)
                .RunOnThread();

            switch (result.Result)
            {
                case RequestResultEnum.Success:
                    // As in CancelIntervention, the planned appointments are cancelled in the
                    // cache before the model is changed.
                    await _appointmentService.CancelAllPlannedAppointmentsInCache(intervention);
                    intervention.CancelAllPlannedAppointments();
                    intervention.UpdateStatus(InterventionStatusEnum.ToSchedule);
                    await InterventionService.UpdateCache(intervention.ToRaw()).ConfigureAwait(false);

                    // Replanification is requested after a successful cancel, since the
                    // intervention needs a new appointment.
                    CacheMessagingService.OnRefreshCache(this, PlanningViewEnum.Replanification);
                    return true;

                case RequestResultEnum.Conflict when result.Item2.IsRight:
                    await Task.WhenAll(
                        InterventionService.UpdateCache(result.Item2.R.ToRaw()),
                        _customFieldService.UpdateCache(result.Item2.R.ToCustomFieldsRaw()),
                        _appointmentService.UpdateCache(result.Item2.R.Appointments.Select(a => a.ToRaw(result.Item2.R.Id))),
                        _attachmentService.UpdateCache(result.Item2.R.Attachments.Select(a => a.ToRaw(result.Item2.R.Id))),
                        _equipmentService.UpdateCache(result.Item2.R.Equipments.Select(e => e.ToRaw(result.Item2.R.Id)))
                        ).ConfigureAwait(false);

                    switch (InterventionStatusHelper.ToEnum(result.Item2.R.Status.Value))
                    {
                        case InterventionStatusEnum.Paid:
                        case InterventionStatusEnum.Processed:
                        case InterventionStatusEnum.WaitingForPayment:
                            await UserMessageManager.Dialog.DisplayAlert(ActionCancelAppointments, InterventionCurrentlyEnded, Ok);
                            break;

                        case InterventionStatusEnum.Cancelled:
                            await UserMessageManager.Dialog.DisplayAlert(ActionCancelAppointments, InterventionCurrentlyCancelled, Ok);
                            break;

                        // ToSchedule is what cancelling all appointments produces, so the conflict needs
                        // no message.
                        case InterventionStatusEnum.ToSchedule:
                            break;

                        default:
                            // Any other status, including Planned or OnGoing, is reported as an
                            // interrupted cancel.
                            await UserMessageManager.Dialog.DisplayAlert(ActionCancelAppointments, CancelAppointmentsIsInterrupted, Ok);
                            break;
                    }

                    CacheMessagingService.OnRefreshCache(this, PlanningViewEnum.Replanification);

                    return true;

                default:
                    await UserMessageManager.Dialog.DisplayAlert(ActionCancelAppointments, CancelAppointmentsFailed, Ok);
                    return false;
            }
        }

        /// <summary>
        /// Adds appointment to the intervention through the appointment service. Returns true on
        /// success or a described conflict, and false after an alert on failure.
        /// </summary>
        protected async Task<bool> NewAppointment(IIntervention intervention, IAppointment appointment)
        {
            (RequestResultEnum Result, IRight<InterventionConflictJson>) result = await _appointmentService
                .New(intervention, appointment)
                .RunOnThread();

            switch (result.Result)
            {
                case RequestResultEnum.Success:
                    intervention.NewAppointment(appointment);

                    // Example: adding a planned appointment while another one is OnBreak keeps the
                    // intervention OnGoing. Otherwise it becomes Planned.
                    if (intervention.AllAppointments.Count(a => a.Status.OneOf(AppointmentStatusEnum.Started, AppointmentStatusEnum.OnBreak)) > 0)
                    {
                        intervention.UpdateStatus(InterventionStatusEnum.OnGoing);
                    }
                    else
                    {
                        intervention.UpdateStatus(InterventionStatusEnum.Planned);
                    }

                    // Only the new appointment is cached alongside the intervention.
                    await Task.WhenAll(
                        InterventionService.UpdateCache(intervention.ToRaw()),
                        _appointmentService.UpdateCache(appointment)
                        ).ConfigureAwait(false);

                    // A successful add keeps the user on the schedule-appointment view.
                    CacheMessagingService.OnRefreshCache(this, PlanningViewEnum.ScheduleAppointment);
                    return true;

                case RequestResultEnum.Conflict when result.Item2.IsRight:
                    await Task.WhenAll(
                        InterventionService.UpdateCache(result.Item2.R.ToRaw()),
                        _customFieldService.UpdateCache(result.Item2.R.ToCustomFieldsRaw()),
                        _appointmentService.UpdateCache(result.Item2.R.Appointments.Select(a => a.ToRaw(result.Item2.R.Id))),
                        _attachmentService.UpdateCache(result.Item2.R.Attachments.Select(a => a.ToRaw(result.Item2.R.Id))),
                        _equipmentService.UpdateCache(result.Item2.R.Equipments.Select(e => e.ToRaw(result.Item2.R.Id)))
                        ).ConfigureAwait(false);

                    bool isSuccess = false;

                    switch (InterventionStatusHelper.ToEnum(result.Item2.R.Status.Value))
                    {
                        case InterventionStatusEnum.Paid:
                        case InterventionStatusEnum.Processed:
                        case InterventionStatusEnum.WaitingForPayment:
                            await UserMessageManager.Dialog.DisplayAlert(ActionScheduleAppointment, InterventionCurrentlyEnded, Ok);
                            break;

                        case InterventionStatusEnum.Cancelled:
                            await UserMessageManager.Dialog.DisplayAlert(ActionScheduleAppointment, InterventionCurrentlyCancelled, Ok);
                            break;

                        case InterventionStatusEnum.Planned:
                        case InterventionStatusEnum.OnGoing:
                            if (result.Item2.R.Appointments.Any(a => a.Id == appointment.Id.ToString() && AppointmentStatusHelper.ToEnum(a.Status.Value) != AppointmentStatusEnum.Planned))
                            {
                                // The appointment is present but not Planned, so its own state
                                // blocked the add.
                                await UserMessageManager.Dialog.DisplayAlert(ActionScheduleAppointment, NewAppointmentIsInterruptedDueToStatusAppointment, Ok);
                            }
                            else if (!result.Item2.R.Appointments.Any(a => a.Id == appointment.Id.ToString()))
                            {
                                await UserMessageManager.Dialog.DisplayAlert(ActionScheduleAppointment, NewAppointmentIsInterruptedDueToStatusIntervention, Ok);
                            }
                            else
                            {
                                // The appointment is present and Planned on the server, so it was
                                // created.
                                isSuccess = true;
                            }
                            break;

                        default:
                            if (result.Item2.R.Appointments.Any(a => a.Id == appointment.Id.ToString()))
                            {
                                // For other intervention statuses, a present appointment is blamed
                                // on its own state.
                                await UserMessageManager.Dialog.DisplayAlert(ActionScheduleAppointment, NewAppointmentIsInterruptedDueToStatusAppointment, Ok);
                            }
                            else
                            {
                                await UserMessageManager.Dialog.DisplayAlert(ActionScheduleAppointment, NewAppointmentIsInterruptedDueToStatusIntervention, Ok);
                            }
                            break;
                    }

                    // Only a confirmed new appointment keeps the schedule-appointment view. Any
                    // other conflict outcome goes to replanification.
                    CacheMessagingService.OnRefreshCache(this, isSuccess ? PlanningViewEnum.ScheduleAppointment : PlanningViewEnum.Replanification);

                    return true;

                default:
                    await UserMessageManager.Dialog.DisplayAlert(ActionScheduleAppointment, NewAppointmentFailed, Ok);
                    return false;
            }
        }

        /// <summary>
        /// Puts the current appointment on break. Returns true only when the break is in effect,
        /// after direct success or when the server already shows it.
        /// </summary>
        protected async Task<bool> SuspendAppointment(IIntervention intervention)
        {
            var suspensionDateTime = DateTime.Now;

            (RequestResultEnum Result, IRight<InterventionConflictJson>) result =
                await _appointmentService.Suspend(intervention, suspensionDateTime).RunOnThread();

            switch (result.Result)
            {
                case RequestResultEnum.Success:
                    // The local suspend uses the timestamp sent to the server, and runs only after
                    // the server accepted it.
                    intervention.SuspendAppointment(suspensionDateTime);
                    // Suspend and resume write back only the appointment. The intervention status
                    // is not touched locally.
                    await _appointmentService.UpdateCache(intervention.CurrentAppointment).ConfigureAwait(false);
                    return true;

                case RequestResultEnum.Conflict when result.Item2.IsRight:
                    await Task.WhenAll(
                        InterventionService.UpdateCache(result.Item2.R.ToRaw()),
                        _customFieldService.UpdateCache(result.Item2.R.ToCustomFieldsRaw()),
                        _appointmentService.UpdateCache(result.Item2.R.Appointments.Select(a => a.ToRaw(result.Item2.R.Id))),
                        _attachmentService.UpdateCache(result.Item2.R.Attachments.Select(a => a.ToRaw(result.Item2.R.Id))),
                        _equipmentService.UpdateCache(result.Item2.R.Equipments.Select(e => e.ToRaw(result.Item2.R.Id)))
                        ).ConfigureAwait(false);

                    bool isSuccess = false;

                    switch (InterventionStatusHelper.ToEnum(result.Item2.R.Status.Value))
                    {
                        case InterventionStatusEnum.Paid:
                        case InterventionStatusEnum.Processed:
                        case InterventionStatusEnum.WaitingForPayment:
                            await UserMessageManager.Dialog.DisplayAlert(ActionSuspendAppointment, InterventionCurrentlyEnded, Ok);
                            break;

                        case InterventionStatusEnum.Cancelled:
                            await UserMessageManager.Dialog.DisplayAlert(ActionSuspendAppointment, InterventionCurrentlyCancelled, Ok);
                            break;

                        case InterventionStatusEnum.OnGoing:
                            // The appointment is present but not OnBreak, so the suspend did not
                            // apply.
                            if (result.Item2.R.Appointments.Any(a => a.Id == intervention.CurrentAppointment.Id.ToString() && AppointmentStatusHelper.ToEnum(a.Status.Value) != AppointmentStatusEnum.OnBreak))
                            {
                                await UserMessageManager.Dialog.DisplayAlert(ActionSuspendAppointment, SuspendAppointmentIsInterruptedDueToStatusAppointment, Ok);
                            }
                            else if (!result.Item2.R.Appointments.Any(a => a.Id == intervention.CurrentAppointment.Id.ToString()))
                            {
                                // The appointment is missing on the server, so the intervention's
                                // state is blamed.
                                await UserMessageManager.Dialog.DisplayAlert(ActionSuspendAppointment, SuspendAppointmentIsInterruptedDueToStatusIntervention, Ok);
                            }
                            else
                            {
                                // The server already shows the appointment interrupted, so the
                                // local model is brought into line and the call succeeds.
                                intervention.SuspendAppointment(suspensionDateTime);
                                isSuccess = true;
                            }
                            break;

                        default:
                            if (result.Item2.R.Appointments.Any(a => a.Id == intervention.CurrentAppointment.Id.ToString()))
                            {
                                await UserMessageManager.Dialog.DisplayAlert(ActionSuspendAppointment, SuspendAppointmentIsInterruptedDueToStatusAppointment, Ok);
                            }
                            else
                            {
                                await UserMessageManager.Dialog.DisplayAlert(ActionSuspendAppointment, SuspendAppointmentIsInterruptedDueToStatusIntervention, Ok);
                            }
                            break;
                    }

                    // A refresh is sent only when the suspend did not apply. A successful path
                    // sends no cache message here.
                    if (!isSuccess)
                    {
                        CacheMessagingService.OnRefreshCache(this, PlanningViewEnum.Replanification);
                    }

                    // Unlike most actions here, suspend and resume return the real outcome of a
                    // conflict, not true.
                    return isSuccess;

                default:
                    // A failed request, or a conflict with no payload, shows the failure alert and
                    // returns false.
                    await UserMessageManager.Dialog.DisplayAlert(ActionSuspendAppointment, SuspendAppointmentFailed, Ok);
                    return false;
            }
        }

        /// <summary>
        /// Resumes the current appointment from a break. It mirrors SuspendAppointment, with
        /// Started as the target status.
        /// </summary>
        protected async Task<bool> ResumeAppointment(IIntervention intervention)
        {
            var resumeDateTime = DateTime.Now;

            (RequestResultEnum Result, IRight<InterventionConflictJson>) result =
                await _appointmentService.Resume(intervention, resumeDateTime).RunOnThread();

            switch (result.Result)
            {
                case RequestResultEnum.Success:
                    // The local resume uses the same timestamp sent to the server, and only the
                    // appointment is cached.
                    intervention.ResumeAppointment(resumeDateTime);
                    await _appointmentService.UpdateCache(intervention.CurrentAppointment).ConfigureAwait(false);
                    return true;

                case RequestResultEnum.Conflict when result.Item2.IsRight:
                    await Task.WhenAll(
                        InterventionService.UpdateCache(result.Item2.R.ToRaw()),
                        _customFieldService.UpdateCache(result.Item2.R.ToCustomFieldsRaw()),
                        _appointmentService.UpdateCache(result.Item2.R.Appointments.Select(a => a.ToRaw(result.Item2.R.Id))),
                        _attachmentService.UpdateCache(result.Item2.R.Attachments.Select(a => a.ToRaw(result.Item2.R.Id))),
                        _equipmentService.UpdateCache(result.Item2.R.Equipments.Select(e => e.ToRaw(result.Item2.R.Id)))
                        ).ConfigureAwait(false);

                    bool isSuccess = false;

                    switch (InterventionStatusHelper.ToEnum(result.Item2.R.Status.Value))
                    {
                        case InterventionStatusEnum.Paid:
                        case InterventionStatusEnum.Processed:
                        case InterventionStatusEnum.WaitingForPayment:
                            await UserMessageManager.Dialog.DisplayAlert(ActionResumeAppointment, InterventionCurrentlyEnded, Ok);
                            break;

                        case InterventionStatusEnum.Cancelled:
                            await UserMessageManager.Dialog.DisplayAlert(ActionResumeAppointment, InterventionCurrentlyCancelled, Ok);
                            break;

                        case InterventionStatusEnum.OnGoing:
                            // The appointment is present but not Started, so the resume did not
                            // apply.
                            if (result.Item2.R.Appointments.Any(a => a.Id == intervention.CurrentAppointment.Id.ToString() && AppointmentStatusHelper.ToEnum(a.Status.Value) != AppointmentStatusEnum.Started))
                            {
                                await UserMessageManager.Dialog.DisplayAlert(ActionResumeAppointment, ResumeAppointmentIsInterruptedDueToStatusAppointment, Ok);
                            }
                            else if (!result.Item2.R.Appointments.Any(a => a.Id == intervention.CurrentAppointment.Id.ToString()))
                            {
                                await UserMessageManager.Dialog.DisplayAlert(ActionResumeAppointment, ResumeAppointmentIsInterruptedDueToStatusIntervention, Ok);
                            }
                            else
                            {
                                // The server already shows the appointment occurring, so the local
                                // resume is applied and the result counts as success.
                                intervention.ResumeAppointment(resumeDateTime);
                                isSuccess = true;
                            }
                            break;

                        default:
                            if (result.Item2.R.Appointments.Any(a => a.Id == intervention.CurrentAppointment.Id.ToString()))
                            {
                                await UserMessageManager.Dialog.DisplayAlert(ActionResumeAppointment, ResumeAppointmentIsInterruptedDueToStatusAppointment, Ok);
                            }
                            else
                            {
                                await UserMessageManager.Dialog.DisplayAlert(ActionResumeAppointment, ResumeAppointmentIsInterruptedDueToStatusIntervention, Ok);
                            }
                            break;
                    }

                    // As in suspend, a refresh is requested only when the resume is not in effect.
                    if (!isSuccess)
                    {
                        CacheMessagingService.OnRefreshCache(this, PlanningViewEnum.Replanification);
                    }

                    return isSuccess;

                default:
                    await UserMessageManager.Dialog.DisplayAlert(ActionResumeAppointment, ResumeAppointmentFailed, Ok);
                    return false;
            }
        }

        /// <summary>
        /// Replaces the intervention's current appointment with appointment. Returns true on
        /// success or a described conflict, and false after an alert on failure.
        /// </summary>
        protected async Task<bool> ReplaceAppointment(IIntervention intervention, IAppointment appointment)
        {
            (RequestResultEnum Result, IRight<InterventionConflictJson>) result = await _appointmentService
                .Replace(intervention, appointment)
                .RunOnThread();

            switch (result.Result)
            {
                case RequestResultEnum.Success:
                    // An existing non-empty current appointment is cancelled and cached before the
                    // replacement is attached. It is then no longer current, so it cannot be saved
                    // after NewAppointment.
                    if (intervention.CurrentAppointment != null && !intervention.CurrentAppointment.IsEmpty)
                    {
                        intervention.CurrentAppointment.Cancel();
                        await _appointmentService.UpdateCache(intervention.CurrentAppointment);
                    }

                    // The replacement is attached only after the old appointment has been
                    // cancelled and cached.
                    intervention.NewAppointment(appointment);

                    // Status recount: OnGoing if any appointment is started or on break, Planned
                    // otherwise.
                    if (intervention.AllAppointments.Count(a => a.Status.OneOf(AppointmentStatusEnum.Started, AppointmentStatusEnum.OnBreak)) > 0)
                    {
                        intervention.UpdateStatus(InterventionStatusEnum.OnGoing);
                    }
                    else
                    {
                        intervention.UpdateStatus(InterventionStatusEnum.Planned);
                    }

                    // The old appointment was cached above, so only the intervention and the
                    // replacement are written here.
                    await Task.WhenAll(
                        InterventionService.UpdateCache(intervention.ToRaw()),
                        _appointmentService.UpdateCache(appointment)
                        ).ConfigureAwait(false);

                    // Replanification is requested after a replace.
                    CacheMessagingService.OnRefreshCache(this, PlanningViewEnum.Replanification);
                    return true;

                case RequestResultEnum.Conflict when result.Item2.IsRight:
                    await Task.WhenAll(
                        InterventionService.UpdateCache(result.Item2.R.ToRaw()),
                        _customFieldService.UpdateCache(result.Item2.R.ToCustomFieldsRaw()),
                        _appointmentService.UpdateCache(result.Item2.R.Appointments.Select(a => a.ToRaw(result.Item2.R.Id))),
                        _attachmentService.UpdateCache(result.Item2.R.Attachments.Select(a => a.ToRaw(result.Item2.R.Id))),
                        _equipmentService.UpdateCache(result.Item2.R.Equipments.Select(e => e.ToRaw(result.Item2.R.Id)))
                        ).ConfigureAwait(false);

                    switch (InterventionStatusHelper.ToEnum(result.Item2.R.Status.Value))
                    {
                        case InterventionStatusEnum.Paid:
                        case InterventionStatusEnum.Processed:
                        case InterventionStatusEnum.WaitingForPayment:
                            await UserMessageManager.Dialog.DisplayAlert(ActionUpdateAppointment, InterventionCurrentlyEnded, Ok);
                            break;

                        case InterventionStatusEnum.Cancelled:
                            await UserMessageManager.Dialog.DisplayAlert(ActionUpdateAppointment, InterventionCurrentlyCancelled, Ok);
                            break;

                        case InterventionStatusEnum.Planned:
                        case InterventionStatusEnum.OnGoing:
                            // Both appointments are checked: the new one must exist, and the
                            // replaced one is expected to have status Cancelled. If it has another
                            // status, the update is reported as incomplete.
                            if (result.Item2.R.Appointments.Any(a => a.Id == appointment.Id.ToString()) && result.Item2.R.Appointments.Any(a => a.Id == intervention.CurrentAppointment.Id.ToString() && AppointmentStatusHelper.ToEnum(a.Status.Value) != AppointmentStatusEnum.Cancelled))
                            {
                                await UserMessageManager.Dialog.DisplayAlert(ActionUpdateAppointment, UpdateAppointmentIsIncompletDueToStatusAppointment, Ok);
                            }
                            else if (!result.Item2.R.Appointments.Any(a => a.Id == appointment.Id.ToString()))
                            {
                                // The new appointment is missing, so the intervention's state
                                // refused the update. With both present and the old one Cancelled,
                                // no alert is shown.
                                await UserMessageManager.Dialog.DisplayAlert(ActionUpdateAppointment, UpdateAppointmentIsInterruptedDueToStatusIntervention, Ok);
                            }
                            break;

                        default:
                            // For other statuses, a present new appointment still gives the
                            // incomplete message.
                            if (result.Item2.R.Appointments.Any(a => a.Id == appointment.Id.ToString()))
                            {
                                await UserMessageManager.Dialog.DisplayAlert(ActionUpdateAppointment, UpdateAppointmentIsIncompletDueToStatusAppointment, Ok);
                            }
                            else
                            {
                                await UserMessageManager.Dialog.DisplayAlert(ActionUpdateAppointment, UpdateAppointmentIsInterruptedDueToStatusIntervention, Ok);
                            }
                            break;
                    }

                    // The planning refresh is sent whatever the conflict outcome.
                    CacheMessagingService.OnRefreshCache(this, PlanningViewEnum.Replanification);

                    return true;

                default:
                    await UserMessageManager.Dialog.DisplayAlert(ActionUpdateAppointment, UpdateAppointmentFailed, Ok);
                    return false;
            }
        }

        /// <summary>
        /// Cancels the intervention's current appointment and recomputes the intervention status.
        /// Returns true on success or a described conflict, and false after an alert on failure.
        /// </summary>
        protected async Task<bool> CancelAppointment(IIntervention intervention)
        {
            (RequestResultEnum Result, IRight<InterventionConflictJson>) result = await _appointmentService
                .Cancel(intervention)
                .RunOnThread();

            switch (result.Result)
            {
                case RequestResultEnum.Success:
                    intervention.CurrentAppointment.Cancel();
                    // The entry of AllAppointments with the same id is cancelled too, since the
                    // status counts below read AllAppointments.
                    intervention.AllAppointments.FirstOrDefault(a => a.Id == intervention.CurrentAppointment.Id)?.Cancel();

                    // Example: after the cancel, one Planned appointment left gives Planned. With
                    // none started, on break or planned, the intervention becomes ToSchedule.
                    if (intervention.AllAppointments.Count(a => a.Status.OneOf(AppointmentStatusEnum.Started, AppointmentStatusEnum.OnBreak)) > 0)
                    {
                        intervention.UpdateStatus(InterventionStatusEnum.OnGoing);
                    }
                    else if (intervention.AllAppointments.Count(a => a.Status.OneOf(AppointmentStatusEnum.Planned)) > 0)
                    {
                        intervention.UpdateStatus(InterventionStatusEnum.Planned);
                    }
                    else
                    {
                        intervention.UpdateStatus(InterventionStatusEnum.ToSchedule);
                    }

                    // Only the current appointment and the intervention are cached.
                    await Task.WhenAll(
                        _appointmentService.UpdateCache(intervention.CurrentAppointment),
                        InterventionService.UpdateCache(intervention.ToRaw())
                        ).ConfigureAwait(false);

                    CacheMessagingService.OnRefreshCache(this, PlanningViewEnum.Replanification);
                    return true;

                case RequestResultEnum.Conflict when result.Item2.IsRight:
                    await Task.WhenAll(
                        InterventionService.UpdateCache(result.Item2.R.ToRaw()),
                        _customFieldService.UpdateCache(result.Item2.R.ToCustomFieldsRaw()),
                        _appointmentService.UpdateCache(result.Item2.R.Appointments.Select(a => a.ToRaw(result.Item2.R.Id))),
                        _attachmentService.UpdateCache(result.Item2.R.Attachments.Select(a => a.ToRaw(result.Item2.R.Id))),
                        _equipmentService.UpdateCache(result.Item2.R.Equipments.Select(e => e.ToRaw(result.Item2.R.Id)))
                        ).ConfigureAwait(false);

                    switch (InterventionStatusHelper.ToEnum(result.Item2.R.Status.Value))
                    {
                        case InterventionStatusEnum.Paid:
                        case InterventionStatusEnum.Processed:
                        case InterventionStatusEnum.WaitingForPayment:
                            await UserMessageManager.Dialog.DisplayAlert(ActionCancelAppointment, InterventionCurrentlyEnded, Ok);
                            break;

                        case InterventionStatusEnum.Cancelled:
                            await UserMessageManager.Dialog.DisplayAlert(ActionCancelAppointment, InterventionCurrentlyCancelled, Ok);
                            break;

                        case InterventionStatusEnum.Planned:
                        case InterventionStatusEnum.OnGoing:
                            // For a cancel, the expected server status of the current appointment
                            // is Cancelled. Any other status means the cancel was interrupted.
                            if (result.Item2.R.Appointments.Any(a => a.Id == intervention.CurrentAppointment.Id.ToString() && AppointmentStatusHelper.ToEnum(a.Status.Value) != AppointmentStatusEnum.Cancelled))
                            {
                                await UserMessageManager.Dialog.DisplayAlert(ActionCancelAppointment, CancelAppointmentIsInterruptedDueToStatusAppointment, Ok);
                            }
                            else if (!result.Item2.R.Appointments.Any(a => a.Id == intervention.CurrentAppointment.Id.ToString()))
                            {
                                // The appointment is missing from the server's list, so the
                                // intervention's state blocked the cancel. Present and Cancelled
                                // shows nothing.
                                await UserMessageManager.Dialog.DisplayAlert(ActionCancelAppointment, CancelAppointmentIsInterruptedDueToStatusIntervention, Ok);
                            }
                            break;

                        // No appointment left means New, which is the expected result of
                        // cancelling the last one.
                        case InterventionStatusEnum.ToSchedule:
                            break;

                        default:
                            // For any other intervention status, a present appointment is blamed
                            // on its own state and a missing one on the intervention.
                            if (result.Item2.R.Appointments.Any(a => a.Id == intervention.CurrentAppointment.Id.ToString()))
                            {
                                await UserMessageManager.Dialog.DisplayAlert(ActionCancelAppointment, CancelAppointmentIsInterruptedDueToStatusAppointment, Ok);
                            }
                            else
                            {
                                await UserMessageManager.Dialog.DisplayAlert(ActionCancelAppointment, CancelAppointmentIsInterruptedDueToStatusIntervention, Ok);
                            }
                            break;
                    }

                    CacheMessagingService.OnRefreshCache(this, PlanningViewEnum.Replanification);

                    return true;

                default:
                    await UserMessageManager.Dialog.DisplayAlert(ActionCancelAppointment, CancelAppointmentFailed, Ok);
                    return false;
            }
        }

        protected async Task<bool> IsInvoiceRequestExistInCache(IInvoice invoice)
        {
            // True when a request for this invoice is still queued for sending.
            return await _networkRequestCacheService.IsInvoiceExist(invoice.Id).RunOnThread();
        }

        /// <summary>
        /// The same check as for invoices, applied to an intervention report id.
        /// </summary>
        protected async Task<bool> IsInterventionReportExistInCache(IInterventionReport interventionReport)
        {
            return await _networkRequestCacheService.IsInterventionReportExist(interventionReport.Id).RunOnThread();
        }

        protected async Task EditInvoice(IRight<IInvoice> invoice)
        {
            if (invoice.IsRight)
            {
                // The editor opens from the cache copy. A missing invoice shows an alert instead.
                await NavigationManager.ShowEditInvoice(invoice.R.Id, ViewSourceEnum.Other);
            }
            else
            {
                await UserMessageManager.Dialog.DisplayAlert(Resource.AppResources.Invoice, UnableEditInvoice, Ok);
            }
        }

        /// <summary>
        /// A missing report shows an alert. Otherwise the report editor opens by id, with
        /// ViewSourceEnum.Other as its source.
        /// </summary>
        protected async Task EditInterventionReport(IRight<IInterventionReport> interventionReport)
        {
            if (interventionReport.IsRight)
            {
                await NavigationManager.ShowEditInterventionReport(interventionReport.R.Id, ViewSourceEnum.Other);
            }
            else
            {
                await UserMessageManager.Dialog.DisplayAlert(Resource.AppResources.InterventionReport, Resource.AppResources.UnableEditInterventionReport, Ok);
            }
        }

        /// <summary>
        /// The report actions come before the invoice actions in the returned array.
        /// </summary>
        protected string[] CreatePostActionButtonsForIntervention(
            InterventionStatusEnum interventionStatus,
            IRight<IInvoice> invoice,
            IRight<IInterventionReport> interventionReport)
        {
            // Each builder returns false when the user lacks its rights. A true result may still
            // carry an empty list.
            IList<string> actions = new List<string>();

            if (BuildInterventionReportActions(interventionReport, interventionStatus, out IList<string> interventionReportActions))
            {
                actions.AddRange(interventionReportActions);
            }

            // Example: with only ManageInterventionReports, a Planned intervention, no report and
            // write mode, the result is the create-report label alone. The invoice group returns
            // false because there is no invoice right.
            if (BuildInvoiceActions(invoice, interventionReport, interventionStatus, out IList<string> invoiceActions))
            {
                actions.AddRange(invoiceActions);
            }

            return actions.ToArray();
        }

        /// <summary>
        /// Returns false only when the user has neither invoice right. Otherwise it returns true,
        /// with zero, one or two labels depending on the intervention status, the invoice status
        /// and the rights.
        /// </summary>
        protected bool BuildInvoiceActions(
            IRight<IInvoice> invoice,
            IRight<IInterventionReport> interventionReport,
            InterventionStatusEnum interventionStatus,
            out IList<string> actions)
        {
            actions = new List<string>();

            // Without either invoice right, no invoice action is offered and the caller skips this
            // group.
            if (AuthorizedActions.OneOf(UserAuthorizedActionEnum.ManageInvoices, UserAuthorizedActionEnum.ViewInvoices) == false)
            {
                return false;
            }

            // An ended intervention only shows an invoice that is validated, sent or paid.
            // Invoices in any other status, or a missing invoice, give no action.
            if (interventionStatus == InterventionStatusEnum.Paid)
            {
                if (invoice.IsRight)
                {
                    // For a paid intervention, invoices in ToCharge or InProgress give no action.
                    switch (invoice.R.Status)
                    {
                        case InvoiceStatusEnum.Paid:
                        case InvoiceStatusEnum.WaitingForPayment:
                        case InvoiceStatusEnum.ToSend:
                            actions.Add(ActionShowInvoice);
                            break;
                        default:
                            break;
                    }
                }
                else
                {
                    // Nothing, no action on invoice
                }
            }
            else
            {
                if (invoice.IsRight)
                {
                    // There is no default branch, so an invoice status not listed here adds
                    // nothing.
                    switch (invoice.R.Status)
                    {
                        case InvoiceStatusEnum.ToCharge:
                        case InvoiceStatusEnum.InProgress:
                            // An open invoice can be edited only with ManageInvoices. ViewInvoices
                            // alone shows it.
                            if (AuthorizedActions.Contains(UserAuthorizedActionEnum.ManageInvoices))
                            {
                                actions.Add(ActionEditInvoice);
                            }
                            else
                            {
                                actions.Add(ActionShowInvoice);
                            }
                            break;

                        case InvoiceStatusEnum.Paid:
                        case InvoiceStatusEnum.WaitingForPayment:
                        case InvoiceStatusEnum.ToSend:
                            actions.Add(ActionShowInvoice);
                            break;
                    }
                }
                else
                {
                    // Creating an invoice is offered only outside read-only mode and with the edit
                    // right. Transfer is added only when a validated report exists and the user
                    // can edit reports.
                    if (!IsReadonly && AuthorizedActions.Contains(UserAuthorizedActionEnum.ManageInvoices))
                    {
                        actions.Add(ActionCreateInvoice);

                        // Example: with ManageInvoices and ManageInterventionReports, no invoice
                        // and a validated report, the list holds the create-invoice label followed
                        // by the transfer label.
                        if (interventionReport.IsRight
                            && interventionReport.R.IsValidated
                            && AuthorizedActions.Contains(UserAuthorizedActionEnum.ManageInterventionReports))
                        {
                            actions.Add(ActionTransferToInvoice);
                        }
                    }
                }
            }


            return true;
        }

        /// <summary>
        /// Mirrors BuildInvoiceActions for the report. It returns false without a report right, and
        /// true otherwise with at most one label.
        /// </summary>
        protected bool BuildInterventionReportActions(
            IRight<IInterventionReport> interventionReport,
            InterventionStatusEnum interventionStatus,
            out IList<string> actions)
        {
            actions = new List<string>();

            // Without a report edit or validate right, the report group is skipped entirely.
            if (AuthorizedActions.OneOf(UserAuthorizedActionEnum.ManageInterventionReports, UserAuthorizedActionEnum.ValidateInterventionReportsInMultiRepairmen) == false)
            {
                return false;
            }

            if (interventionStatus == InterventionStatusEnum.Paid)
            {
                // A paid intervention only shows a report that is validated. An unvalidated or
                // missing report gives no label.
                if (interventionReport.IsRight && interventionReport.R.IsValidated)
                {
                    actions.Add(ActionShowInterventionReport);
                }
                else
                {
                    // Nothing, no action on intervention report
                }
            }
            else
            {
                if (interventionReport.IsRight)
                {
                    if (AuthorizedActions.Contains(UserAuthorizedActionEnum.ManageInterventionReports))
                    {
                        // A validated report can only be shown, even for users who may edit.
                        actions.Add(interventionReport.R.IsValidated ? ActionShowInterventionReport : ActionEditInterventionReport);
                    }
                    else
                    {
                        // Example: a user with only ValidateInterventionReportsInMultiRepairmen
                        // and an existing report, validated or not, gets the show label.
                        actions.Add(ActionShowInterventionReport);
                    }
                }
                else
                {
                    // Creating a report needs write mode and ManageInterventionReports. Without
                    // them the list stays empty but the method still returns true.
                    if (!IsReadonly && AuthorizedActions.Contains(UserAuthorizedActionEnum.ManageInterventionReports))
                    {
                        actions.Add(ActionCreateInterventionReport);
                    }
                }
            }

            return true;
        }

        #endregion Action

        #region Event

        /// <summary>
        /// Marks the event ended on the server, then locally and in the cache, and notifies
        /// listeners. Returns false when the server refused.
        /// </summary>
        protected async Task<bool> BecomesEnded(IEvent @event)
        {
            // If the server call fails, nothing local changes. The status, the cache and the
            // message are updated only after the server succeeds.
            if (await _eventService.BecomesEnded(@event).RunOnThread() == false)
            {
                return false;
            }

            @event.UpdateStatus(EventStatusEnum.Ended);
            await _eventService.UpdateCache(@event).RunOnThread();
            // Listeners are notified last, after the status and the cache are both updated.
            _eventMessagingService.OnUpdateEvent(this, @event);

            return true;
        }

        /// <summary>
        /// Cancels the event on the server. Returns true on success, and false with nothing changed
        /// locally when the server call fails.
        /// </summary>
        protected async Task<bool> BecomesCancelled(IEvent @event)
        {
            if (await _eventService.BecomesCancelled(@event).RunOnThread() == false)
            {
                return false;
            }

            // A cancelled occurrence of a recurring event is removed from the lists. A single
            // event stays and is marked cancelled in the cache.
            if (@event.RecurrenceId != null)
            {
                // Only the id is sent, and the event's local status and cache entry are not
                // changed on this branch.
                _eventMessagingService.OnDeleteEvent(this, @event.Id);
            }
            else
            {
                // A single event keeps its place and is updated in the same order as BecomesEnded:
                // status, then cache, then message.
                @event.UpdateStatus(EventStatusEnum.Cancelled);
                await _eventService.UpdateCache(@event).RunOnThread();
                _eventMessagingService.OnUpdateEvent(this, @event);
            }

            return true;
        }

        #endregion Event

        /// <summary>
        /// The handler is async void because it is bound to a Command. Exceptions from it are not
        /// awaited by any caller, so the finally block is the only cleanup.
        /// </summary>
        protected virtual async void LoadOnDemand()
        {
            // The try covers every step, so IsActionRunning is cleared even when the loader, a
            // thumbnail's Initialize or the append throws.
            try
            {
                // Raising the flag disables LoadOnDemandCommand until the page is in, so a second
                // tap cannot request another page meanwhile.
                IsActionRunning = true;

                // The offset moves forward before the call, by one page. For example, with
                // INTERVENTION_COUNT = 5 the second page starts at 5 and the third at 10.
                InterventionCountStart += INTERVENTION_COUNT;

                // The page interval is always sent here, on iOS as well, unlike the full
                // refreshes.
                var newTasks = await FuncGetTasks(ConnectedUser, Date, Either.Right(new Tuple<int, int>(InterventionCountStart, INTERVENTION_COUNT))).RunOnThread();

                // On error the offset has already been advanced and nothing is appended. The
                // finally block still clears IsActionRunning.
                if (newTasks.IsLeft)
                {
                    return;
                }

                // Set directly rather than through BeginInvokeOnMainThread. A true value ends
                // paging.
                IsEndOfList = newTasks.R.IsEndOfload;

                var newTasksViewModel = newTasks.R.NewScheduledTask
                    .Select(ScheduledTaskThumbnailViewModelFactory.CreateViewModel)
                    .ToList();

                // The thumbnails are initialised, through the toolkit's WhenAll, before they are
                // appended.
                await Toolkit.Extensions.TaskExtension.WhenAll(newTasksViewModel.Select(x => x.Initialize()));

                // Appended to the existing collection rather than replaced, so earlier pages stay
                // in view.
                ScheduledTasksList.AddRange(newTasksViewModel, false);
            }
            finally
            {
                IsActionRunning = false;
            }
        }

        /// <summary>
        /// Offers the creation of an intervention, an event or both, according to the three flags.
        /// Intervention creation goes through a customer search first.
        /// </summary>
        protected async Task ShowCreateScheduledTask(bool canShowCustomers, bool canCreateIntervention, bool canCreateEvent)
        {
            var createActions = CreateButtonsActionForCreateScheduledTask(canShowCustomers, canCreateIntervention, canCreateEvent);

            // With one option the action sheet is skipped and that option opens directly.
            // Intervention creation takes priority when it is allowed.
            if (createActions.Length == 1)
            {
                // Example: with canShowCustomers and canCreateIntervention true and canCreateEvent
                // false, the customer search opens at once, and the chosen customer goes to
                // intervention creation.
                if (canShowCustomers && canCreateIntervention)
                {
                    await NavigationManager.ShowSearchCustomer(ci =>
                        NavigationManager.ShowCreateIntervention(ci, null, null));
                }
                else if (canCreateEvent)
                {
                    // Reached when events are the single option. The event form opens with no
                    // preset value.
                    await NavigationManager.ShowCreateEvent(null);
                }
            }
            else
            {
                // Dismissing the sheet maps to Nothing or None. An unknown label is answered with
                // a not-implemented alert.
                string action = await UserMessageManager.Dialog.DisplayActionSheet(ChooseAction, ActionNothing, null, createActions);

                // Also reached with zero options, since only a length of exactly one skips the
                // sheet. The chosen label is mapped back to an ActionSheetEnum value.
                switch (ActionSheetHelper.Convert(action))
                {
                    case Toolkit.ActionSheet.ActionSheetEnum.NewIntervention:
                        await NavigationManager.ShowSearchCustomer(ci =>
                            NavigationManager.ShowCreateIntervention(ci, null, null));
                        break;

                    case Toolkit.ActionSheet.ActionSheetEnum.NewEvent:
                        await NavigationManager.ShowCreateEvent(null);
                        break;

                    case Toolkit.ActionSheet.ActionSheetEnum.Nothing:
                    case Toolkit.ActionSheet.ActionSheetEnum.None:
                        break;

                    default:
                        // The alert title is the chosen label itself.
                        await UserMessageManager.Dialog.DisplayAlert(action, FeatureNotYetImplemented, Ok);
                        break;
                }
            }
        }

        /// <summary>
        /// The order matches the direct-path priority: intervention first, then event. Example: all
        /// three flags true give two labels, and canCreateEvent alone gives one.
        /// </summary>
        private string[] CreateButtonsActionForCreateScheduledTask(bool canShowCustomers, bool canCreateIntervention, bool canCreateEvent)
        {
            var createActions = new List<string>();

            if (canShowCustomers && canCreateIntervention)
            {
                createActions.Add(ActionCreateIntervention);
            }

            if (canCreateEvent)
            {
                createActions.Add(ActionCreateEvent);
            }

            return createActions.ToArray();
        }

        /// <summary>
        /// This keeps the empty flag in step with every add, remove and clear.
        /// </summary>
        private void ScheduledTasksListChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            // Reads the property rather than sender. The setter detaches the old collection, so
            // the two are the same instance whenever this runs.
            IsScheduledTasksListIsEmpty = !ScheduledTasksList.Any();
        }
    }
}
