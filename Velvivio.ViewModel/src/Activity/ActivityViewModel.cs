/*
 * Shows one day's activities as a paged list of thumbnail view models with the day's total time
 * spent, and offers an action sheet of invoice and intervention report actions for a chosen
 * activity. LoadData fetches the connected user, the first page and the day's total in turn,
 * stores the user in _connectedUser and replaces Activities. LoadOnDemand then adds further pages
 * of ACTIVITY_COUNT items with that stored user, so a successful LoadData must come before paging
 * or DisplayAction. The IsRefreshing, IsActionRunning and IsEndOfList setters re-evaluate the
 * commands' CanExecute checks. DisplayAction loads the invoice and report the user may see, builds
 * the button labels and sends the chosen label to the services and navigation.
 */
using Velvivio.Model.User.AuthorizedAction;
using Velvivio.Model.User;
using Velvivio.Model.Document;
using Velvivio.Model.Intervention.Status;
using Velvivio.Model.Invoice;
using Velvivio.Model.Invoice.Status;
using Velvivio.Model.InterventionReport;
using Velvivio.Model.View;
using Velvivio.Resource;
using Velvivio.Service.Activity;
using Velvivio.Service.Cache.Network;
using Velvivio.Service.InterventionReport;
using Velvivio.Service.Invoice;
using Velvivio.Service.User;
using Velvivio.Toolkit;
using Velvivio.Toolkit.ActionSheet;
using Velvivio.Toolkit.Extensions;
using Velvivio.Toolkit.UserMessage;
using Velvivio.Toolkit.ViewModel;
using Velvivio.ViewModel.Navigation;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using Xamarin.Forms;

namespace Velvivio.ViewModel.Activity
{
    public class ActivityViewModel: ViewModelBase, IActivityViewModel
    {
        /// <summary>
        /// Builds each thumbnail from the connected user and one activity; every thumbnail is
        /// awaited through Initialize before it reaches the list.
        /// </summary>
        private readonly IActivityThumbnailViewModelFactory _activityThumbnailViewModelFactory;
        private readonly IUserService _userService;
        private readonly IActivityService _activityService;
        private readonly IInvoiceService _invoiceService;
        private readonly IInterventionReportService _interventionReportService;
        /// <summary>
        /// Asked before a PDF is shown: when it reports a cached request for the invoice or report,
        /// the PDF is not opened and an alert is shown instead.
        /// </summary>
        private readonly INetworkRequestCacheService _networkRequestCacheService;
        private readonly IUserMessageManager _userMessageManager;
        private readonly INavigationManager _navigationManager;
        
        public ActivityViewModel(IActivityThumbnailViewModelFactory activityThumbnailViewModelFactory, IUserService userService, IActivityService activityService, IInvoiceService invoiceService, IInterventionReportService interventionReportService, INetworkRequestCacheService networkRequestCacheService, IUserMessageManager userMessageManager, INavigationManager navigationManager)
        {
            _activityThumbnailViewModelFactory = activityThumbnailViewModelFactory;
            _userService = userService;
            _activityService = activityService;
            _invoiceService = invoiceService;
            _interventionReportService = interventionReportService;
            _networkRequestCacheService = networkRequestCacheService;
            _userMessageManager = userMessageManager;
            _navigationManager = navigationManager;
            
            IsActionRunning = false;
            // Starting with IsEndOfList true keeps LoadOnDemandCommand disabled until a LoadData
            // result says more pages exist.
            IsEndOfList = true;
            
            Activities = new ObservableCollection<ActivityThumbnailViewModel>();
            Date = DateTime.SpecifyKind(DateTime.Now, DateTimeKind.Utc); // Force UTC datetime kind else convert to local time

            // Both date commands only shift Date by one day and are disabled while IsRefreshing;
            // they do not reload the list themselves.
            DisplayPreviousDateCommand = new Command(() =>
            {
                Date = Date.AddDays(-1);
            }, () => !IsRefreshing);
            DisplayNextDateCommand = new Command(() =>
            {
                Date = Date.AddDays(1);
            }, () => !IsRefreshing);
            // LoadOnDemand is async void, so the command does not await it; the IsActionRunning
            // part of this check is what stops a second page request from starting while one is in
            // flight.
            LoadOnDemandCommand = new Command(LoadOnDemand, () => !IsRefreshing && !IsEndOfList && !IsActionRunning);
        }
        
        public ObservableCollection<ActivityThumbnailViewModel> Activities
        {
            get { return _activities; }
            set
            {
                // Unsubscribing from the old collection stops a replaced list from still updating
                // IsActivitiesIsEmpty; the new value must not be null because the handler is
                // attached without a check.
                if (_activities != null) {
                    _activities.CollectionChanged -= ActivitiesChanged;
                }
                _activities = value;
                _activities.CollectionChanged += ActivitiesChanged;
                
                // Replacing the collection raises no CollectionChanged, so the empty flag is
                // recomputed here.
                IsActivitiesIsEmpty = !_activities.Any();
                RaisePropertyChanged(nameof(Activities));
            }
        }
        public ICommand DisplayPreviousDateCommand { get; protected set; }
        public ICommand DisplayNextDateCommand { get; protected set; }
        public ICommand LoadOnDemandCommand { get; }
        public bool IsActivitiesIsEmpty {
            get { return _isActivitiesIsEmpty; }
            private set
            {
                _isActivitiesIsEmpty = value;
                RaisePropertyChanged(nameof(IsActivitiesIsEmpty));
            }
        }
        public bool IsRefreshing {
            get { return _isRefreshing; }
            // Each change re-evaluates all three commands, since each one's CanExecute depends on
            // IsRefreshing.
            private set {
                _isRefreshing = value;
                RaisePropertyChanged(nameof(IsRefreshing));
                DisplayPreviousDateCommand?.ChangeCanExecute();
                DisplayNextDateCommand?.ChangeCanExecute();
                LoadOnDemandCommand?.ChangeCanExecute();
            }
        }
        public bool IsActionRunning {
            get { return _isActionRunning; }
            set {
                _isActionRunning = value;
                RaisePropertyChanged(nameof(IsActionRunning));
                LoadOnDemandCommand?.ChangeCanExecute();
            }
        }
        public bool IsEndOfList {
            get { return _isEndOfList; }
            set
            {
                _isEndOfList = value;
                RaisePropertyChanged(nameof(IsEndOfList));
                LoadOnDemandCommand?.ChangeCanExecute();
            }
        }
        public DateTime Date
        {
            get { return _date; }
            set
            {
                _date = value;
                RaisePropertyChanged(nameof(Date));
            }
        }
        public string TotalElapsedTime
        {
            get { return _totalElapsedTime; }
            private set
            {
                _totalElapsedTime = value;
                RaisePropertyChanged(nameof(TotalElapsedTime));
            }
        }
        public bool IsError {
            get => _isError;
            private set
            {
                _isError = value;
                RaisePropertyChanged(nameof(IsError));
            }
        }
        public string Error {
            get => _error;
            private set
            {
                _error = value;
                RaisePropertyChanged(nameof(Error));
            }
        }
        /// <summary>
        /// Offset of the last requested page: LoadData resets it to 0 and each successful
        /// LoadOnDemand keeps it advanced by ACTIVITY_COUNT, so after two successful scrolls it is
        /// 10.
        /// </summary>
        public int ActivityCountStart { get; set; }

        public async Task LoadData()
        {
            // Prevents a second load while one is running; the flags below are reset in the
            // finally block.
            if (IsRefreshing) return;
            Activities.Clear();
            
            IsRefreshing = true;
            IsActionRunning = true;
            IsEndOfList = true;
            // The Clear above fires ActivitiesChanged and sets the empty flag to true; forcing it
            // false keeps the empty state hidden while loading.
            IsActivitiesIsEmpty = false;
            ActivityCountStart = 0;
            try {
                // On iOS no (offset, count) pair is supplied (a Left); on other platforms the pair
                // is (0, 5), the first page.
                IRight<Tuple<int, int>> range = Device.RuntimePlatform == Device.iOS
                                ? Either.Left<Tuple<int, int>>()
                                : Either.Right(Tuple.Create(ActivityCountStart, ACTIVITY_COUNT));

                var connectedUser = await _userService.GetConnectedUser();
                // Each failed step sets IsError and Error from the Left value and returns early;
                // the finally still clears the flags, Activities stays empty and _connectedUser
                // keeps its earlier value.
                if (connectedUser.IsLeft) {
                    IsError = true;
                    Error = connectedUser.L;
                    return;
                }
                
                var activities = await _activityService.Get(Date, range);
                if (activities.IsLeft) {
                    IsError = true;
                    Error = activities.L;
                    return;
                }

                var totalElapsedTime = await _activityService.TotalElapsedTime(Date);
                if (totalElapsedTime.IsLeft) {
                    IsError = true;
                    Error = totalElapsedTime.L;
                    return;
                }

                // The user is stored only after all three calls succeeded, and later paging and
                // actions read it from here.
                _connectedUser = connectedUser.R;
                // Item2 holds the page of activities and Item1 the end-of-list flag read below.
                var activitiesViewModel = activities.R.Item2.Select(a => _activityThumbnailViewModelFactory.CreateViewModel(_connectedUser, a)).ToList();
                // All thumbnails are initialized concurrently and all must finish before the list
                // is shown.
                await Task.WhenAll(activitiesViewModel.Select(x => x.Initialize()));
                // The collection is replaced on the main thread, and the setter wires the change
                // handler and the empty flag; because the call is queued, it may run after the
                // finally block.
                Device.BeginInvokeOnMainThread(() => Activities = new ObservableCollection<ActivityThumbnailViewModel>(activitiesViewModel));

                // The total arrives in minutes; days are folded into hours so totals above a day
                // are kept, e.g. 1530 minutes gives 1 day 1 h 30 min, hours = 24 + 1 = 25, text "…
                // : 25 h 30".
                var totalElapsedTimeTimeSpan = TimeSpan.FromMinutes(totalElapsedTime.R);
                var hours = totalElapsedTimeTimeSpan.Days * 24 + totalElapsedTimeTimeSpan.Hours;
                TotalElapsedTime =
                    $"{AppResources.TotalTimeSpent} : {hours.ToString("D2")} h {totalElapsedTimeTimeSpan.Minutes.ToString("D2")}";
                
                // When false, LoadOnDemandCommand becomes executable once the finally block clears
                // IsRefreshing and IsActionRunning.
                IsEndOfList = activities.R.Item1;
                IsError = false;
                Error = string.Empty;
            }
            finally {
                IsRefreshing = false;
                IsActionRunning = false;
            }
        }

        public async Task DisplayAction(ActivityThumbnailViewModel thumbnailViewModel)
        {
            // An activity without a known customer offers no actions at all, only this alert.
            if (thumbnailViewModel.IsCustomerUnknown) {
                await _userMessageManager.Dialog.DisplayAlert(
                    AppResources.UnknownCustomer,
                    $"{string.Format(AppResources.UnableGetCustomerForActivity, Environment.NewLine)}",
                    AppResources.Ok);
                return;
            }

            // A blocked customer needs an explicit Yes before any action is offered.
            if (thumbnailViewModel.Intervention.Customer.IsBlocked) {
                if (!await _userMessageManager.Dialog.DisplayAlert(AppResources.BlockedCustomer, AppResources.DoYouWantContinueWithBlockedCustomer, AppResources.Yes, AppResources.No))
                    return;
            }

            IsActionRunning = true;
            // Each document is fetched only when the user may manage or view it; otherwise a Left
            // stands in and no action for it is built.
            IRight<IInvoice> invoice = _connectedUser.AuthorizedActions.OneOf(UserAuthorizedActionEnum.ManageInvoices, UserAuthorizedActionEnum.ViewInvoices)
                                           ? (await _invoiceService.GetByInterventionId(thumbnailViewModel.Intervention.Id, true)).ToR()
                                           : Either.Left<IInvoice>();
            IRight<IInterventionReport> interventionReport = _connectedUser.AuthorizedActions.OneOf(UserAuthorizedActionEnum.ManageInterventionReports, UserAuthorizedActionEnum.ViewInterventionReports)
                                         ? (await _interventionReportService.GetByInterventionId(thumbnailViewModel.Intervention.Id, true)).ToR()
                                         : Either.Left<IInterventionReport>();
            IsActionRunning = false;

            var buttons = CreateButtonsAction(thumbnailViewModel, invoice, interventionReport, _connectedUser.AuthorizedActions);
            if (buttons.Length == 0) {
                await _userMessageManager.Dialog.DisplayAlert(AppResources.Activity, AppResources.NoActionAvailableForActivity, AppResources.Ok);
                return;
            }

            // The sheet's cancel label is ActionNothing and it has no destructive button; Convert
            // maps the chosen label back to an ActionSheetEnum value.
            var result = await _userMessageManager.Dialog.DisplayActionSheet(thumbnailViewModel.CustomerName, AppResources.ActionNothing, null, buttons);
            var action = result.Convert();
            switch (action) {
                case ActionSheetEnum.ActionNothing:
                case ActionSheetEnum.ActionCancel:
                    break;
                case ActionSheetEnum.ActionShowSummary: await _navigationManager.ShowInterventionSummaryPopup(thumbnailViewModel.Intervention); break;
                case ActionSheetEnum.ActionCreateInvoice:
                    IsActionRunning = true;
                    try {
                        // An existing report that is not validated needs confirmation before an
                        // invoice is created; with no report or a validated one the invoice is
                        // created directly. A failed creation opens nothing.
                        if (interventionReport.IsRight && (interventionReport.R.IsValidated == false)) {
                            if (await _userMessageManager.Dialog.DisplayAlert(AppResources.Invoice, AppResources.ConfirmCreateInvoiceWithExistingReport, AppResources.Yes, AppResources.No)) {
                                var invoiceId = await _invoiceService.Create(thumbnailViewModel.Intervention, _connectedUser);
                                if (invoiceId.IsRight) {
                                    await _navigationManager.ShowEditInvoice(invoiceId.R, ViewSourceEnum.Activity);
                                    // This break leaves the switch from inside the try, so the
                                    // finally still clears IsActionRunning.
                                    break;
                                }
                            }
                        }
                        else {
                            var invoiceId = await _invoiceService.Create(thumbnailViewModel.Intervention, _connectedUser);
                            if (invoiceId.IsRight) {
                                await _navigationManager.ShowEditInvoice(invoiceId.R, ViewSourceEnum.Activity);
                            }
                        }
                    }
                    finally {
                        IsActionRunning = false;
                    }

                    break;
                case ActionSheetEnum.ActionTransferToInvoice:
                    if (!await _userMessageManager.Dialog.DisplayAlert(AppResources.TransferToInvoice, AppResources.DoYouWantTransferInterventionReport, AppResources.Yes, AppResources.No))
                        break;
                    
                    IsActionRunning = true;
                    try {
                        if (interventionReport.IsRight) {
                            var invoiceId = await _interventionReportService.TransferToInvoice(interventionReport.R, _connectedUser);
                            if (invoiceId.IsRight) {
                                // The activity view is shown again before the invoice editor
                                // opens, so the editor sits on top of the activity view.
                                await _navigationManager.ShowPrevious<IActivityView>();
                                await _navigationManager.ShowEditInvoice(invoiceId.R, ViewSourceEnum.Activity);
                            }
                        }
                    }
                    finally {
                        IsActionRunning = false;
                    }

                    break;
                case ActionSheetEnum.ActionEditInvoice:
                    IsActionRunning = true;
                    try {
                        await EditInvoice(invoice);
                    }
                    finally {
                        IsActionRunning = false;
                    }

                    break;
                case ActionSheetEnum.ActionShowInvoice:
                    IsActionRunning = true;
                    try {
                        if (invoice.IsRight) {
                            // A cached request for this invoice blocks the PDF; the break inside
                            // the try still runs the finally.
                            if (await IsInvoiceRequestExistInCache(invoice.R)) {
                                await _userMessageManager.Dialog.DisplayAlert(AppResources.Invoice, AppResources.DisplayInvoiceNotAvailable, AppResources.Ok);
                                break;
                            }

                            await _navigationManager.ShowInvoicePdf(invoice.R.Id);
                        }
                        else {
                            await _userMessageManager.Dialog.DisplayAlert(AppResources.Invoice, AppResources.UnableDisplayPdfInvoice, AppResources.Ok);
                        }
                    }
                    finally {
                        IsActionRunning = false;
                    }

                    break;
                case ActionSheetEnum.ActionCreateInterventionReport:
                    IsActionRunning = true;
                    try {
                        var interventionReportId = await _interventionReportService.Create(thumbnailViewModel.Intervention, _connectedUser);
                        if (interventionReportId.IsRight)
                            await _navigationManager.ShowEditInterventionReport(interventionReportId.R, ViewSourceEnum.Activity);
                    }
                    finally {
                        IsActionRunning = false;
                    }

                    break;
                case ActionSheetEnum.ActionEditInterventionReport:
                    IsActionRunning = true;
                    try {
                        await EditInterventionReport(interventionReport);
                    }
                    finally {
                        IsActionRunning = false;
                    }

                    break;
                case ActionSheetEnum.ActionShowInterventionReport:
                    IsActionRunning = true;
                    try {
                        if (interventionReport.IsRight) {
                            if (await IsInterventionReportExistInCache(interventionReport.R)) {
                                await _userMessageManager.Dialog.DisplayAlert(AppResources.InterventionReport, AppResources.DisplayInterventionReportNotAvailable, AppResources.Ok);
                                break;
                            }

                            await _navigationManager.ShowInterventionReportPdf(interventionReport.R.Id);
                        }
                        else {
                            await _userMessageManager.Dialog.DisplayAlert(AppResources.Invoice, AppResources.UnableDisplayPdfInvoice, AppResources.Ok);
                        }
                    }
                    finally {
                        IsActionRunning = false;
                    }

                    break;
                case ActionSheetEnum.ActionShowCustomer: {
                    if (thumbnailViewModel.IsCustomerUnknown)
                        break;
                    await _navigationManager.ShowCustomer(thumbnailViewModel.Intervention.Customer.Id);
                    break;
                }
                // Any label not mapped to a known action is shown as the alert title with a
                // not-implemented message.
                default:
                    await _userMessageManager.Dialog.DisplayAlert(result, AppResources.FeatureNotYetImplemented, AppResources.Ok);
                    break;
            }
        }

        private async void LoadOnDemand()
        {
            try {
                IsActionRunning = true;
                
                // The offset moves forward before the request and is rolled back on failure,
                // so a failed page is requested again on the next scroll.
                ActivityCountStart += ACTIVITY_COUNT;
                // After LoadData the offset is 0, so the first scroll asks for (5, 5); if that
                // fails the offset returns to 0 and the same page is asked for next time.
                var activities = await _activityService.Get(Date, Either.Right(Tuple.Create(ActivityCountStart, ACTIVITY_COUNT)));
                if (activities.IsRight == false) {
                    ActivityCountStart -= ACTIVITY_COUNT;
                    IsError = true;
                    Error = activities.L;
                    return;
                }

                // Relies on _connectedUser from the last successful LoadData.
                var activitiesViewModel = activities.R.Item2.Select(a => _activityThumbnailViewModelFactory.CreateViewModel(_connectedUser, a)).ToList();
                await TaskExtension.WhenAll(activitiesViewModel.Select(x => x.Initialize()));
                
                IsEndOfList = activities.R.Item1;
                // EndDate is passed to AddSorted as the key, so new thumbnails are merged into the
                // existing list rather than replacing it.
                Activities.AddSorted(activitiesViewModel, a => a.EndDate, true);
            }
            finally {
                IsActionRunning = false;
            }
        }
        /// <summary>
        /// Attached only to the current collection, so every add, remove or clear keeps
        /// IsActivitiesIsEmpty in step.
        /// </summary>
        private void ActivitiesChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            IsActivitiesIsEmpty = !Activities.Any();
        }
        /// <summary>
        /// The summary label always comes first and the customer card last; a cancelled
        /// intervention gets only these two, otherwise report actions precede invoice actions.
        /// Example: a processed intervention, a user with only ViewInvoices and a Paid invoice
        /// gives Summary, ShowInvoice, CustomerCard.
        /// </summary>
        private static string[] CreateButtonsAction(ActivityThumbnailViewModel thumbnailViewModel, IRight<IInvoice> invoice, IRight<IInterventionReport> interventionReport, IList<UserAuthorizedActionEnum> authorizedActions)
        {
            var actions = new List<string> { AppResources.ActionSummary };
            var interventionStatus = thumbnailViewModel.Intervention.Status;
            if (interventionStatus != InterventionStatusEnum.Cancelled) {
                // A false result means the user lacks the rights, and the list is then empty
                // anyway.
                if (BuildInterventionReportActions(interventionReport, interventionStatus, authorizedActions, out var actionsInterventionReport))
                    actions.AddRange(actionsInterventionReport);
                if (BuildInvoiceActions(invoice, interventionReport, interventionStatus, authorizedActions, out var actionsInvoice))
                    actions.AddRange(actionsInvoice);
            }
            actions.Add(AppResources.ActionCustomerCard);

            return actions.ToArray();
        }
        /// <summary>
        /// Returns false with an empty list when the user may neither manage nor view invoices. On
        /// a processed intervention only ToSend, WaitingForPayment and Paid invoices get Show.
        /// Otherwise ToCharge and InProgress get Edit for managers and Show for viewers, the last
        /// three statuses get Show, and with no invoice a manager in a writable configuration gets
        /// Create, plus Transfer when a validated report exists.
        /// </summary>
        private static bool BuildInvoiceActions(IRight<IInvoice> invoice, IRight<IInterventionReport> interventionReport, InterventionStatusEnum interventionStatus, IList<UserAuthorizedActionEnum> authorizedActions, out IList<string> actions)
        {
            actions = new List<string>();
            if (authorizedActions.OneOf(UserAuthorizedActionEnum.ManageInvoices, UserAuthorizedActionEnum.ViewInvoices) == false)
                return false;

            if (interventionStatus == InterventionStatusEnum.Processed) {
                if (invoice.IsRight) {
                    switch (invoice.R.Status) {
                        case InvoiceStatusEnum.ToSend:
                        case InvoiceStatusEnum.WaitingForPayment:
                        case InvoiceStatusEnum.Paid:
                            actions.Add(AppResources.ActionShowInvoice);
                            break;
                    }
                }
            }
            else {
                if (invoice.IsRight) {
                    switch (invoice.R.Status) {
                        case InvoiceStatusEnum.ToCharge:
                        case InvoiceStatusEnum.InProgress:
                            if (authorizedActions.Contains(UserAuthorizedActionEnum.ManageInvoices))
                                actions.Add(AppResources.ActionEditInvoice);
                            else
                                actions.Add(AppResources.ActionShowInvoice);
                            break;
                        case InvoiceStatusEnum.ToSend:
                        case InvoiceStatusEnum.WaitingForPayment:
                        case InvoiceStatusEnum.Paid:
                            actions.Add(AppResources.ActionShowInvoice);
                            break;
                    }
                }
                else if (Configuration.IsReadonly == false && authorizedActions.Contains(UserAuthorizedActionEnum.ManageInvoices)) {
                    actions.Add(AppResources.ActionCreateInvoice);
                    if (interventionReport.IsRight && interventionReport.R.IsValidated)
                        actions.Add(AppResources.ActionTransferToInvoice);
                }
            }

            return true;
        }
        /// <summary>
        /// Returns false with an empty list when the user may neither manage nor view reports. A
        /// processed intervention offers Show only for a validated report. Otherwise an existing
        /// report gives Edit to a manager while it is not validated and Show in every other case,
        /// and with no report a manager in a writable configuration gets Create.
        /// </summary>
        private static bool BuildInterventionReportActions(IRight<IInterventionReport> interventionReport, InterventionStatusEnum interventionStatus, IList<UserAuthorizedActionEnum> authorizedActions, out IList<string> actions)
        {
            actions = new List<string>();
            if (authorizedActions.OneOf(UserAuthorizedActionEnum.ManageInterventionReports, UserAuthorizedActionEnum.ViewInterventionReports) == false)
                return false;

            if (interventionStatus == InterventionStatusEnum.Processed) {
                if (interventionReport.IsRight && interventionReport.R.IsValidated) // On cloture, il faut avoir signé le rapport pour avoir le bouton pdf!
                    actions.Add(AppResources.ActionShowInterventionReport);
            }
            else {
                if (interventionReport.IsRight) {
                    actions.Add(authorizedActions.Contains(UserAuthorizedActionEnum.ManageInterventionReports)
                                    ? interventionReport.R.IsValidated ? AppResources.ActionShowInterventionReport : AppResources.ActionEditInterventionReport
                                    : AppResources.ActionShowInterventionReport);
                }
                else if (Configuration.IsReadonly == false && authorizedActions.Contains(UserAuthorizedActionEnum.ManageInterventionReports)) {
                    actions.Add(AppResources.ActionCreateInterventionReport);
                }
            }

            return true;
        }
        /// <summary>
        /// True means the network request cache holds a request for this invoice id, and
        /// DisplayAction then refuses to open its PDF.
        /// </summary>
        private async Task<bool> IsInvoiceRequestExistInCache(IInvoice invoice)
        {
            return await _networkRequestCacheService.IsInvoiceExist(invoice.Id);
        }
        private async Task<bool> IsInterventionReportExistInCache(IInterventionReport interventionReport)
        {
            return await _networkRequestCacheService.IsInterventionReportExist(interventionReport.Id);
        }
        /// <summary>
        /// Opens the invoice editor with Activity as the source when an invoice was loaded, or
        /// shows an alert when the Left came back.
        /// </summary>
        protected async Task EditInvoice(IRight<IInvoice> invoice)
        {
            if (invoice.IsRight) {
                await _navigationManager.ShowEditInvoice(invoice.R.Id, ViewSourceEnum.Activity);
            }
            else {
                await _userMessageManager.Dialog.DisplayAlert(AppResources.Invoice, AppResources.UnableEditInvoice, AppResources.Ok);
            }
        }
        protected async Task EditInterventionReport(IRight<IInterventionReport> interventionReport)
        {
            if (interventionReport.IsRight) {
                await _navigationManager.ShowEditInterventionReport(interventionReport.R.Id, ViewSourceEnum.Activity);
            }
            else {
                await _userMessageManager.Dialog.DisplayAlert(AppResources.InterventionReport, AppResources.UnableEditInterventionReport, AppResources.Ok);
            }
        }

        #region Fields

        /// <summary>
        /// Page size for the first non-iOS request and for each LoadOnDemand step.
        /// </summary>
        private const int ACTIVITY_COUNT = 5;

        private ObservableCollection<ActivityThumbnailViewModel> _activities;
        /// <summary>
        /// Set only by a successful LoadData; LoadOnDemand and DisplayAction read it without a null
        /// check.
        /// </summary>
        private IUser _connectedUser;
        
        private bool _isActivitiesIsEmpty;
        private bool _isRefreshing;
        private bool _isActionRunning;
        private bool _isEndOfList;
        private DateTime _date;
        private string _totalElapsedTime;
        private bool _isError;
        private string _error;
        #endregion
    }
}
