/*
 * Drives the planning tab that lists interventions still to be scheduled. It loads that list page
 * by page, filtered by a search text. It turns the connected user's authorized actions into
 * command availability and into the buttons of an action sheet. When an intervention thumbnail is
 * tapped, DisplayActionForIntervention fetches the invoice and the intervention report the user
 * may see, and passes them to CreateButtonsActionForIntervention to build the labels. It then maps
 * the tapped label back to an ActionSheetEnum and runs the matching flow. Ending an intervention
 * can add default labor and travel items and regenerate PDFs. It can then offer a second sheet of
 * follow-up actions before asking the cache messaging service to refresh a planning view.
 */
using Velvivio.Model.Appointment;
using Velvivio.Model.Appointment.Status;
using Velvivio.Model.Customer;
using Velvivio.Model.Document;
using Velvivio.Model.Intervention;
using Velvivio.Model.Intervention.Type;
using Velvivio.Model.InterventionReport;
using Velvivio.Model.Invoice;
using Velvivio.Model;
using Velvivio.Model.Planning;
using Velvivio.Model.ScheduledTask;
using Velvivio.Model.User;
using Velvivio.Model.User.AuthorizedAction;
using Velvivio.Model.User.AuthorizedAction;
using Velvivio.Model.UserSummary;
using Velvivio.Model.View;
using Velvivio.Resource;
using Velvivio.Service.Customer;
using Velvivio.Service.Intervention;
using Velvivio.Service.InterventionReport;
using Velvivio.Service.Invoice;
using Velvivio.Service.Intervention.Attachment;
using Velvivio.Service.Intervention.CustomField;
using Velvivio.Service.Intervention.Equipment;
using Velvivio.Service.InterventionType;
using Velvivio.Service.Appointment;
using Velvivio.Service.Cache;
using Velvivio.Service.ScheduledTask;
using Velvivio.Service.Event;
using Velvivio.Service.User;
using Velvivio.Service.Cache.Network;
using Velvivio.Service.Messaging.Cache;
using Velvivio.Service.Messaging.Event;
using Velvivio.Toolkit.Messaging.Application;
using Velvivio.Toolkit.UserMessage;
using Velvivio.ViewModel.Messaging.ActionInProgress;
using Velvivio.ViewModel.Messaging.Appointment;
using Velvivio.ViewModel.Messaging.Customer;
using Xamarin.Forms;
using Velvivio.Toolkit;
using Velvivio.Toolkit.ActionSheet;
using Velvivio.Toolkit.Extensions;
using Velvivio.Toolkit.Extensions;
using Velvivio.Toolkit.Command;
using Velvivio.ViewModel.Intervention;
using Velvivio.Toolkit.Extensions;
using Velvivio.ViewModel.Intervention;
using Velvivio.Toolkit.Planning;
using Velvivio.ViewModel.Appointment;
using Velvivio.ViewModel.Customer;
using Velvivio.ViewModel.Navigation;
using Velvivio.ViewModel.Intervention;
using Velvivio.ViewModel.ScheduledTask;
using Rg.Plugins.Popup.Extensions;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace Velvivio.ViewModel.Planning
{
    /// <summary>
    /// Extends PlanningForStatusViewModelBase for the to-schedule list. The services used below
    /// without a local field, such as InvoiceService, NavigationManager, UserMessageManager and
    /// AuthorizedActions, come from inherited members. Only the intervention type service is stored
    /// here.
    /// </summary>
    public class PlanningToScheduleViewModel : PlanningForStatusViewModelBase, IPlanningToScheduleViewModel
    {
        /// <summary>
        /// Used in one place only: after an intervention is ended. It loads the intervention types,
        /// so the one matching the updated intervention by name can feed the default invoice and
        /// report items.
        /// </summary>
        private readonly IInterventionTypeService _interventionTypeService;

        /// <summary>
        /// Backing field for ConnectedUser. Its setter also re-announces the three permission
        /// properties and re-evaluates the create command.
        /// </summary>
        private IUser _connectedUser;
        /// <summary>
        /// Backing field for IsEndOfList. The constructor sets it to true through the property, so
        /// change notification and the load-on-demand re-check run from the start.
        /// </summary>
        private bool _isEndOfList;
        /// <summary>
        /// Backing field for Search. It stays null until Search is first assigned; every later
        /// assignment goes through the setter's empty-string normalisation.
        /// </summary>
        private string _search;
        
        /// <summary>
        /// A single static object shared by all instances of this class. It is handed to the base
        /// constructor and used again as the key in BindAction, so each instance registers with the
        /// same object.
        /// </summary>
        private static readonly object Subscriber = new object();

        /// <summary>
        /// Forwards almost every dependency to the base, along with the fixed arguments false,
        /// Subscriber and null, and keeps only the intervention type service locally. The body then
        /// wires the task loader, the two commands, the initial busy and end-of-list state, and the
        /// action-in-progress binding, in that order.
        /// </summary>
        public PlanningToScheduleViewModel(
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
            INetworkRequestCacheService networkRequestCacheService,
            IEventMessagingService eventMessagingService,
            IActionInProgressMessagingService actionInProgressMessagingService,
            IApplicationMessagingService applicationMessagingService,
            ICacheMessagingService cacheMessagingService,
            IUserMessageManager userMessageManager,
            IUserService userService,
            IInterventionTypeService interventionTypeService)
            : base(
                navigationManager,
                scheduledTaskThumbnailViewModelFactory,
                interventionService,
                customFieldService,
                appointmentService,
                equipmentService,
                attachmentService,
                eventService,
                invoiceService,
                invoiceItemService,
                interventionReportService,
                interventionReportItemService,
                cacheManagerService,
                customerMessagingService,
                appointmentMessagingService,
                eventMessagingService,
                actionInProgressMessagingService,
                applicationMessagingService,
                cacheMessagingService,
                networkRequestCacheService,
                userMessageManager,
                false,
                Subscriber,
                null,
                userService)
        {
            // Stored for the end-of-intervention flow, where intervention types are matched by
            // name.
            _interventionTypeService = interventionTypeService;

            // Set here rather than passed to the base, because the search text is read from this
            // instance at each load; the user and date are not used by this tab.
            FuncGetTasks = (_, _, range) => interventionService.GetToScheduleInterventions(range, Search);
            // Search reloads through the base's refresh with the Search refresh type. The text
            // itself reaches the service only through FuncGetTasks reading Search, so the property
            // must be set before the command runs.
            SearchCommand = new AsyncCommand(SearchInterventions);
            // The execute lambda reads the three permission properties when it runs, not when the
            // command is built, so later ConnectedUser changes are honoured. In the can-execute
            // check, && binds tighter than ||. With ShowClientsMobile and ManageEvents but not
            // CreateInterventionsMobile, it evaluates as false || true, which is true.
            OpenCreateScheduledTaskCommand = new AsyncCommand(
                () => ShowCreateScheduledTask(CanShowCustomers, CanCreateIntervention, CanCreateEvent),
                // Same rule as the to-do tab: customers and intervention rights together, or the
                // event right alone.
                () => CanShowCustomers && CanCreateIntervention || CanCreateEvent);

            // The busy indicator starts off. From here on it is switched by the action flows below
            // and by action-in-progress messages.
            IsActionRunning = false;
            // The list starts marked as fully loaded, so load-on-demand is disabled until a
            // refresh reports more pages.
            IsEndOfList = true;

            // The flag change is posted with Device.BeginInvokeOnMainThread, so UI bindings on
            // IsActionRunning update on the main thread whichever thread raised the message. The
            // sender argument is ignored, so any sender's message switches this instance's flag.
            ActionInProgressMessagingService.BindAction(Subscriber, (_, run) => Device.BeginInvokeOnMainThread(() => IsActionRunning = run));
        }

        /// <summary>
        /// Thin wrapper so SearchCommand can await the base's refresh. The refresh type only tags
        /// the reload as a search; filtering happens in the service call made by FuncGetTasks.
        /// </summary>
        private async Task SearchInterventions()
        {
            await RefreshScheduledTasks(ScheduledTaskRefreshTypeEnum.Search);
        }

        /// <summary>
        /// The ConnectedUser setter calls ChangeCanExecute on this command through a
        /// null-conditional. Setting the user while this property is still unassigned therefore
        /// does nothing instead of throwing.
        /// </summary>
        public IAsyncCommand OpenCreateScheduledTaskCommand { get; }
        public IAsyncCommand SearchCommand { get; }

        /// <summary>
        /// The three Can properties read AuthorizedActions rather than this field, and they are
        /// re-announced on every assignment. Bindings to them and the create button's enabled state
        /// are refreshed whenever the user object changes, even if the same user is assigned again.
        /// </summary>
        public override IUser ConnectedUser
        {
            get => _connectedUser;
            set
            {
                _connectedUser = value;
                RaisePropertyChanged(nameof(CanShowCustomers));
                RaisePropertyChanged(nameof(CanCreateIntervention));
                RaisePropertyChanged(nameof(CanCreateEvent));
                OpenCreateScheduledTaskCommand?.ChangeCanExecute();
            }
        }

        /// <summary>
        /// Sealed because the constructor assigns it. Calling a virtual member during construction
        /// could otherwise reach an override in a further derived class before that class is
        /// initialised. The setter also re-checks LoadOnDemandCommand, so paging enables or
        /// disables together with the flag.
        /// </summary>
        public sealed override bool IsEndOfList
        {
            get => _isEndOfList;
            set
            {
                _isEndOfList = value;
                RaisePropertyChanged(nameof(IsEndOfList));
                LoadOnDemandCommand?.ChangeCanExecute();
            }
        }
        /// <summary>
        /// Each of these three checks is a fresh membership test on AuthorizedActions. Nothing is
        /// cached, so each read reflects the current set of actions. CanShowCustomers and
        /// CanCreateIntervention matter only together in the create command, while CanCreateEvent
        /// alone suffices.
        /// </summary>
        public bool CanShowCustomers => AuthorizedActions.Contains(UserAuthorizedActionEnum.ShowClientsMobile);
        public bool CanCreateIntervention => AuthorizedActions.Contains(UserAuthorizedActionEnum.CreateInterventionsMobile);
        public bool CanCreateEvent => AuthorizedActions.Contains(UserAuthorizedActionEnum.ManageEvents);
        /// <summary>
        /// The setter stores string.Empty for any value that IsNullOrEmpty reports, so the service
        /// receives an empty string rather than null once the property has been assigned. The
        /// notification is raised on every assignment, even when the value is unchanged.
        /// </summary>
        public string Search
        {
            get => _search;
            set
            {
                if (value.IsNullOrEmpty())
                {
                    value = string.Empty;
                }

                _search = value;
                RaisePropertyChanged(nameof(Search));
            }
        }

        /// <summary>
        /// Plain auto-property override. Nothing in this class reads or writes it.
        /// </summary>
        protected override int InterventionCountStart { get; set; }

        /// <summary>
        /// Only intervention thumbnails get an action sheet. Any other thumbnail type, and a null
        /// argument, which matches no type pattern, fall to the default branch and return without
        /// any dialog.
        /// </summary>
        public async Task DisplayActionForTask(ScheduledTaskThumbnailViewModel scheduledTaskThumbnailViewModel)
        {
            switch (scheduledTaskThumbnailViewModel)
            {
                case InterventionThumbnailViewModel interventionThumbnailViewModel:
                    await DisplayActionForIntervention(interventionThumbnailViewModel);
                    break;
                default:
                    break;
            }
        }

        /// <summary>
        /// Runs the whole tap flow for one intervention. It checks the customer, fetches the
        /// invoice and the report the user may see, shows the action sheet, and runs the chosen
        /// action. Most branches raise IsActionRunning before slow work and clear it on failure, on
        /// refusal, or in a finally block. Some success paths leave clearing to what follows, such
        /// as navigation or the appointment-added handler.
        /// </summary>
        async Task DisplayActionForIntervention(InterventionThumbnailViewModel interventionThumbnailViewModel)
        {
            // An unknown customer stops the flow after a single alert. The message format receives
            // Environment.NewLine as its argument, so the resource text controls where the line
            // break falls.
            if (interventionThumbnailViewModel.IsCustomerUnknown)
            {
                await UserMessageManager.Dialog.DisplayAlert(AppResources.UnknownCustomer, string.Format(AppResources.UnableGetCustomerForIntervention, Environment.NewLine), AppResources.Ok);
            }
            else
            {
                // A blocked customer needs an explicit Yes. Answering No returns before the busy
                // flag is set or any service is called.
                if (interventionThumbnailViewModel.Intervention.Customer.IsBlocked)
                {
                    if (!await UserMessageManager.Dialog.DisplayAlert(AppResources.BlockedCustomer, 
                                                                      AppResources.DoYouWantContinueWithBlockedCustomer, 
                                                                      AppResources.Yes, AppResources.No))
                    {
                        return;
                    }
                }

                // The busy flag covers only the two fetches below, which run one after the other:
                // invoice first, then report.
                IsActionRunning = true;

                // The invoice is fetched only when the user holds either the view or the manage
                // invoice right. Otherwise Either.Left<IInvoice>() is used, so invoice.IsRight is
                // false, and every invoice button and invoice branch below takes its "no invoice"
                // path.
                var invoice = AuthorizedActions.OneOf(UserAuthorizedActionEnum.ViewInvoices, UserAuthorizedActionEnum.ManageInvoices)
                                  ? (await InvoiceService.GetByInterventionId(interventionThumbnailViewModel.InterventionId, true).RunOnThread()).ToR()
                                  : Either.Left<IInvoice>();

                // The same rule applies to the report, with the report view and manage rights.
                // Without either right, interventionReport.IsRight is false for the rest of the
                // method, including the End flow's default items and post actions.
                var interventionReport = AuthorizedActions.OneOf(UserAuthorizedActionEnum.ViewInterventionReports, UserAuthorizedActionEnum.ManageInterventionReports)
                                             ? (await InterventionReportService.GetByInterventionId(interventionThumbnailViewModel.InterventionId, true).RunOnThread()).ToR()
                                             : Either.Left<IInterventionReport>();

                // Cleared before the sheet opens, because waiting for the user's choice is not
                // covered by the busy indicator.
                IsActionRunning = false;

                // Labels are built from the same invoice and report values the branches below act
                // on. A button is therefore offered only for what a branch can handle with the
                // data already fetched.
                var availableActions = CreateButtonsActionForIntervention(interventionThumbnailViewModel, invoice, interventionReport);
                // The customer name is the sheet title, and ActionNothing is the cancel label.
                // Null is passed as the destructive button, so none is shown.
                var selectedAction = await UserMessageManager.Dialog
                                                             .DisplayActionSheet(interventionThumbnailViewModel.CustomerName, AppResources.ActionNothing, null, availableActions);

                // Convert maps the chosen label back to an ActionSheetEnum value. Values with no
                // branch of their own land in the final group and get a not-implemented alert.
                switch (ActionSheetHelper.Convert(selectedAction))
                {
                    case ActionSheetEnum.Start:
                        IsActionRunning = true;

                        try
                        {
                            // The busy flag is set before the confirmation. It is cleared when
                            // the user answers No, or when the start fails or throws.
                            if (await UserMessageManager.Dialog.DisplayAlert(AppResources.StartIntervention, AppResources.ConfirmStartNowIntervention, 
                                                                             AppResources.Yes, AppResources.No))
                            {
                                // A true result leaves IsActionRunning set, since this method does
                                // not clear it on success. Only a false result or an exception
                                // clears it here.
                                if (!await StartUncreatedAppointment(interventionThumbnailViewModel.Intervention))
                                {
                                    IsActionRunning = false;
                                }
                                
                            }
                            else
                            {
                                IsActionRunning = false;
                            }
                        }
                        catch
                        {
                            IsActionRunning = false;
                        }

                        break;
                    // The appointment-added handler is bound before the calendar opens, so it is
                    // in place when the calendar reports the new appointment. When IsLeft holds,
                    // NewAppointment links the appointment, and true navigates back to the
                    // planning view. Otherwise, a failed NewAppointment or a report without
                    // IsLeft, the busy flag is cleared, in the latter case after an alert.
                    case ActionSheetEnum.Schedule:
                        IsActionRunning = true;
                        try
                        {
                            AppointmentMessagingService.BindAppointmentAdded(async (_, arg) =>
                            {
                                if (arg.IsLeft)
                                {
                                    if (await NewAppointment(interventionThumbnailViewModel.Intervention, arg.L))
                                    {
                                        await NavigationManager.ShowPrevious<IPlanningView>();
                                    }
                                    else
                                    {
                                        IsActionRunning = false;
                                    }
                                }
                                else
                                {
                                    await UserMessageManager.Dialog.DisplayAlert(AppResources.NewAppointment, AppResources.NewAppointmentFailed, AppResources.Ok);
                                    IsActionRunning = false;
                                }
                            });

                            // The busy flag stays set while the calendar is open. The catch below
                            // covers only exceptions from binding the handler and opening the
                            // calendar. The handler runs later, outside this try block, and clears
                            // the flag itself on its failure paths.
                            await NavigationManager.ShowCalendarForIntervention(interventionThumbnailViewModel.Intervention,
                                                                                null,
                                                                                false,
                                true);
                        }
                        catch
                        {
                            IsActionRunning = false;
                        }
                    
                        break;
                    // Ending asks for confirmation before anything is busy. With remaining planned
                    // appointments, the count picks the wording: 2 or more gives
                    // OtherAppointmentsWillBeCanceled, and 1 gives the singular text. Without
                    // remaining planned appointments, the plain end confirmation is shown.
                    // Answering No breaks out with no state change.
                    case ActionSheetEnum.End:
                        if (interventionThumbnailViewModel.Intervention.IsRemainsPlannedAppointments)
                        {
                            var question = interventionThumbnailViewModel.Intervention.RemainsPlannedAppointmentsCount > 1
                                               ? AppResources.OtherAppointmentsWillBeCanceled
                                               : AppResources.OtherAppointmentWillBeCanceled;

                            if (!await UserMessageManager.Dialog.DisplayAlert(AppResources.ActionEndOfIntervention, question, AppResources.Yes, AppResources.No))
                            {
                                break;
                            }
                        }
                        else
                        {
                            if (!(await UserMessageManager.Dialog.DisplayAlert(AppResources.ActionEndOfIntervention, AppResources.ConfirmEndIntervention,
                                                                               AppResources.Yes, AppResources.No)))
                            {
                                break;
                            }
                        }
                        
                    
                        // Set only after confirmation, so a refusal never shows the busy
                        // indicator.
                        IsActionRunning = true;

                        try
                        {
                            // Three outcomes. When IsRight is false, the flag is cleared and
                            // nothing is refreshed. When IsRight holds with R false, the Witness
                            // view is refreshed. When IsRight holds with R true, the intervention
                            // is reloaded, default items and post actions may follow, and the
                            // ToSchedule view is refreshed.
                            var endIntervention = await EndIntervention(interventionThumbnailViewModel.Intervention);

                            if (endIntervention.IsRight)
                            {
                                if (endIntervention.R)
                                {
                                    // Reloaded so the post-action buttons and default items use
                                    // the status and appointments after ending, not the
                                    // thumbnail's copy. If the reload fails, the post-action block
                                    // is skipped, but the ToSchedule refresh below still runs.
                                    var interventionEither = await InterventionService.Get(interventionThumbnailViewModel.InterventionId, true);

                                    if (interventionEither.IsRight)
                                    {

                                        var interventionUpdated = interventionEither.R;

                                        // Built from the updated status but from the invoice and
                                        // report fetched before the first sheet; these are not
                                        // fetched again. An empty result skips the default items,
                                        // the PDFs and the second sheet.
                                        var postActionButtons = CreatePostActionButtonsForIntervention(interventionUpdated.Status, invoice, interventionReport);

                                        if (postActionButtons.Any())
                                        {
                                            // Users and intervention types are loaded only when
                                            // post actions exist, because default items are added
                                            // only then.
                                            var users = await UserService.GetUsers();

                                            var interventionTypes = await _interventionTypeService.Get().RunOnThread();
                                            // Matched by Name. FirstOrDefault yields null when no
                                            // type has the updated intervention's type name, and
                                            // that null is passed on unchanged to the item
                                            // services.
                                            var interventionType = interventionTypes.FirstOrDefault(x => x.Name == interventionUpdated.Type.Name);

                                            // Null when no user is connected; otherwise a summary
                                            // built from the connected user is passed to every
                                            // default-item call.
                                            var currentUser = ConnectedUser == null ? null : new UserSummary(ConnectedUser);

                                            // Keeps ended appointments that have a repairman and
                                            // groups them by repairman id. Ended A and B with
                                            // repairman 5, planned C with repairman 7, and ended D
                                            // with no repairman give one group, key 5, holding A
                                            // and B. GroupBy is deferred, so each service that
                                            // enumerates the query evaluates it again against
                                            // AllAppointments.
                                            var appointmentsByRepairmen = interventionUpdated.AllAppointments
                                                                                             .Where(a => a.Status == AppointmentStatusEnum.Ended && a.RepairmanId.HasValue)
                                                                                             .GroupBy(a => a.RepairmanId.Value);

                                            // Only when an invoice was fetched. Labor items are
                                            // added, then travel items; the travel call runs even
                                            // if the labor call returned false. The PDF is
                                            // regenerated only when both calls return true.
                                            if (invoice.IsRight)
                                            {
                                                var addDefaultLaborPriceItemsOfInvoiceResult = await InvoiceItemService.AddDefaultLaborPriceItems(invoice.R.Id, users,
                                                                                                                                                      appointmentsByRepairmen,
                                                                                                                                                      interventionUpdated,
                                                                                                                                                      interventionType,
                                    currentUser).RunOnThread();

                                                var addDefaultTravelPackageItemsOfInvoiceResult = await InvoiceItemService.AddDefaultTravelPackageItems(invoice.R.Id, users,
                                                                                                                                                         appointmentsByRepairmen,
                                                                                                                                                         interventionUpdated,
                                                                                                                                                         interventionType,
                                                                                                                                                         currentUser).RunOnThread();

                                                if (addDefaultLaborPriceItemsOfInvoiceResult
                                                &&
                                                addDefaultTravelPackageItemsOfInvoiceResult)
                                                {
                                                    await InvoiceService.GeneratePdf(invoice.R.Id).RunOnThread();
                                                }
                                            }

                                            // Same sequence for the intervention report: labor,
                                            // then travel, then the PDF only when both calls
                                            // return true. Without a fetched report, the block is
                                            // skipped.
                                            if (interventionReport.IsRight)
                                            {
                                                var addDefaultLaborPriceItemsOfInterventionReportResult = await InterventionReportItemService.AddDefaultLaborPriceItems(interventionReport.R.Id, users,
                                                                                                                                                                       appointmentsByRepairmen,
                                                                                                                                                                       interventionUpdated,
                                                                                                                                                                       interventionType,
                                    currentUser).RunOnThread();

                                                var addDefaultTravelPackageItemsOfInterventionReportResult = await InterventionReportItemService.AddDefaultTravelPackageItems(interventionReport.R.Id, users,
                                                                                                                                                                          appointmentsByRepairmen,
                                                                                                                                                                          interventionUpdated,
                                                                                                                                                                          interventionType,
                                                                                                                                                                          currentUser).RunOnThread();

                                                if (addDefaultLaborPriceItemsOfInterventionReportResult
                                                &&
                                                addDefaultTravelPackageItemsOfInterventionReportResult)
                                                {
                                                    await InterventionReportService.GeneratePdf(interventionReport.R.Id).RunOnThread();
                                                }
                                            }

                                            // The second sheet offers only the follow-up labels
                                            // built above, with ActionNothing as cancel. A label
                                            // with no branch below does nothing.
                                            var selectedPostAction = await UserMessageManager.Dialog
                                                                                             .DisplayActionSheet(AppResources.WhatDoYouWantForIntervention, AppResources.ActionNothing,
                                                                                                                 null, postActionButtons);

                                            switch (ActionSheetHelper.Convert(selectedPostAction))
                                            {
                                                // In this second sheet, busy state is sent through
                                                // ActionInProgressMessagingService.OnAction instead
                                                // of setting the property directly. The finally
                                                // block sends false even when creation or navigation
                                                // throws.
                                                case ActionSheetEnum.CreateInvoice:
                                                    ActionInProgressMessagingService.OnAction(this, true);

                                                    try
                                                    {
                                                        // When a report already exists, the user must
                                                        // confirm creating an invoice too; No skips
                                                        // creation. Without a report, the invoice is created
                                                        // directly. Either way it is built from the reloaded
                                                        // intervention, and the edit page opens only when
                                                        // creation returns IsRight.
                                                        if (interventionReport.IsRight)
                                                        {
                                                            if (await UserMessageManager.Dialog.DisplayAlert(AppResources.Invoice, AppResources.ConfirmCreateInvoiceWithExistingReport,
                                                                                                             AppResources.Yes, AppResources.No))
                                                            {
                                                                var createInvoiceFromIntervention = await InvoiceService.Create(interventionUpdated, ConnectedUser).RunOnThread();

                                                                if (createInvoiceFromIntervention.IsRight)
                                                                {
                                                                    await NavigationManager.ShowEditInvoice(createInvoiceFromIntervention.R, ViewSourceEnum.Planning);
                                                                }
                                                            }
                                                        }
                                                        else
                                                        {
                                                            var createInvoiceFromIntervention = await InvoiceService.Create(interventionUpdated, ConnectedUser).RunOnThread();

                                                            if (createInvoiceFromIntervention.IsRight)
                                                            {
                                                                await NavigationManager.ShowEditInvoice(createInvoiceFromIntervention.R, ViewSourceEnum.Planning);
                                                            }
                                                        }
                                                    }
                                                    finally
                                                    {
                                                        ActionInProgressMessagingService.OnAction(this, false);
                                                    }

                                                    break;
                                                // Passes the invoice as fetched before the first
                                                // sheet; it was not fetched again after ending.
                                                case ActionSheetEnum.EditInvoice:
                                                    ActionInProgressMessagingService.OnAction(this, true);

                                                    try
                                                    {
                                                        await EditInvoice(invoice);
                                                    }
                                                    finally
                                                    {
                                                        ActionInProgressMessagingService.OnAction(this, false);
                                                    }

                                                    break;
                                                // The report is created from the reloaded
                                                // intervention. The edit page opens only when
                                                // creation returns IsRight; otherwise the flow ends
                                                // silently.
                                                case ActionSheetEnum.CreateInterventionReport:
                                                    ActionInProgressMessagingService.OnAction(this, true);

                                                    try
                                                    {
                                                        var createInterventionReportFromIntervention = await InterventionReportService.Create(interventionUpdated, ConnectedUser).RunOnThread();

                                                        if (createInterventionReportFromIntervention.IsRight)
                                                        {
                                                            await NavigationManager.ShowEditInterventionReport(createInterventionReportFromIntervention.R, ViewSourceEnum.Planning);
                                                        }
                                                    }
                                                    finally
                                                    {
                                                        ActionInProgressMessagingService.OnAction(this, false);
                                                    }

                                                    break;
                                                // Passes the report as fetched before the first
                                                // sheet, wrapped in the same on/off messages as the
                                                // other follow-up actions.
                                                case ActionSheetEnum.EditInterventionReport:
                                                    ActionInProgressMessagingService.OnAction(this, true);

                                                    try
                                                    {
                                                        await EditInterventionReport(interventionReport);
                                                    }
                                                    finally
                                                    {
                                                        ActionInProgressMessagingService.OnAction(this, false);
                                                    }

                                                    break;
                                                default:
                                                    break;
                                            }
                                        }
                                    }
                                
                                    // Runs after a true end result whether or not the reload
                                    // succeeded and whatever follow-up was chosen, so the
                                    // to-schedule list is refreshed after every successful end.
                                    CacheMessagingService.OnRefreshCache(this, PlanningViewEnum.ToSchedule);
                                }
                                else
                                {
                                    // The end call succeeded with a false result, so the Witness
                                    // view is refreshed instead of the to-schedule list.
                                    CacheMessagingService.OnRefreshCache(this, PlanningViewEnum.Witness);
                                }
                            }
                            else
                            {
                                // Clears the flag only on this path and in the catch below; the
                                // refresh paths above leave it as it is.
                                IsActionRunning = false;
                            }
                        }
                        catch
                        {
                            IsActionRunning = false;
                        }

                        break;
                    // Same rule as the follow-up create, but built from the thumbnail's
                    // intervention, and it sets IsActionRunning directly. The finally block clears
                    // the flag whatever happens, including after navigating to the edit page.
                    case ActionSheetEnum.CreateInvoice:
                        IsActionRunning = true;

                        try
                        {
                            if (interventionReport.IsRight)
                            {
                                if (await UserMessageManager.Dialog.DisplayAlert(AppResources.Invoice, AppResources.ConfirmCreateInvoiceWithExistingReport,
                                                                                 AppResources.Yes, AppResources.No))
                                {
                                    var createInvoiceFromIntervention = await InvoiceService.Create(interventionThumbnailViewModel.Intervention, ConnectedUser).RunOnThread();

                                    if (createInvoiceFromIntervention.IsRight)
                                    {
                                        await NavigationManager.ShowEditInvoice(createInvoiceFromIntervention.R, ViewSourceEnum.Planning);
                                    }
                                }
                            }
                            else
                            {
                                var createInvoiceFromIntervention = await InvoiceService.Create(interventionThumbnailViewModel.Intervention, ConnectedUser).RunOnThread();

                                if (createInvoiceFromIntervention.IsRight)
                                {
                                    await NavigationManager.ShowEditInvoice(createInvoiceFromIntervention.R, ViewSourceEnum.Planning);
                                }
                            }
                        }
                        finally
                        {
                            IsActionRunning = false;
                        }

                        break;
                    // The invoice is passed exactly as fetched before the sheet; the finally block
                    // always clears the busy flag.
                    case ActionSheetEnum.EditInvoice:
                        IsActionRunning = true;

                        try
                        {
                            await EditInvoice(invoice);
                        }
                        finally
                        {
                            IsActionRunning = false;
                        }

                        break;
                    // Opens the PDF only when an invoice was fetched and
                    // IsInvoiceRequestExistInCache returns false; otherwise a not-available alert
                    // is shown. With no fetched invoice, the unable-to-display alert is shown
                    // instead.
                    case ActionSheetEnum.DisplayInvoice:
                        IsActionRunning = true;

                        try
                        {
                            if (invoice.IsRight)
                            {
                                if (await IsInvoiceRequestExistInCache(invoice.R))
                                {
                                    await UserMessageManager.Dialog.DisplayAlert(AppResources.Invoice, AppResources.DisplayInvoiceNotAvailable, AppResources.Ok);
                                }
                                else
                                {
                                    await NavigationManager.ShowInvoicePdf(invoice.R.Id);
                                }
                            }
                            else
                            {
                                await UserMessageManager.Dialog.DisplayAlert(AppResources.Invoice, AppResources.UnableDisplayPdfInvoice, AppResources.Ok);
                            }
                        }
                        finally
                        {
                            IsActionRunning = false;
                        }

                        break;
                    // Built from the thumbnail's intervention. A result without IsRight leaves the
                    // user on the planning view with no message, and the finally block clears the
                    // flag.
                    case ActionSheetEnum.CreateInterventionReport:
                        IsActionRunning = true;

                        try
                        {
                            var createInterventionReportFromIntervention = await InterventionReportService.Create(interventionThumbnailViewModel.Intervention, ConnectedUser).RunOnThread();

                            if (createInterventionReportFromIntervention.IsRight)
                            {
                                await NavigationManager.ShowEditInterventionReport(createInterventionReportFromIntervention.R, ViewSourceEnum.Planning);
                            }
                        }
                        finally
                        {
                            IsActionRunning = false;
                        }

                        break;
                    // The report is passed as fetched before the sheet; the finally block always
                    // clears the busy flag.
                    case ActionSheetEnum.EditInterventionReport:
                        IsActionRunning = true;

                        try
                        {
                            await EditInterventionReport(interventionReport);
                        }
                        finally
                        {
                            IsActionRunning = false;
                        }

                        break;
                    // Mirrors the invoice display: the PDF opens only when a report was fetched
                    // and IsInterventionReportExistInCache returns false, and a not-available
                    // alert is shown otherwise. The alert used when no report was fetched comes
                    // from the invoice resources.
                    case ActionSheetEnum.DisplayInterventionReport:
                        IsActionRunning = true;

                        try
                        {
                            if (interventionReport.IsRight)
                            {
                                if (await IsInterventionReportExistInCache(interventionReport.R))
                                {
                                    await UserMessageManager.Dialog.DisplayAlert(AppResources.InterventionReport, AppResources.DisplayInterventionReportNotAvailable, AppResources.Ok);
                                }
                                else
                                {
                                    await NavigationManager.ShowInterventionReportPdf(interventionReport.R.Id);
                                }
                            }
                            else
                            {
                                await UserMessageManager.Dialog.DisplayAlert(AppResources.Invoice, AppResources.UnableDisplayPdfInvoice, AppResources.Ok);
                            }
                        }
                        finally
                        {
                            IsActionRunning = false;
                        }

                        break;
                    // Plain navigation by customer id, with no busy flag and no confirmation.
                    case ActionSheetEnum.DisplayCustomerCard:
                        await NavigationManager.ShowCustomer(interventionThumbnailViewModel.CustomerId);
                        break;
                    // A maintenance-type intervention linked to a contract gets three dialogs.
                    // Only No to the first cancels the flow. The other two answers become flags:
                    // Yes, No, Yes gives extendDeadlineContract false and
                    // disableAutomaticRelaunchContract true. Every other intervention gets one
                    // confirmation and the two-argument CancelIntervention.
                    case ActionSheetEnum.CancelIntervention:
                        if (interventionThumbnailViewModel.Intervention.Type.IsMaintenanceType && interventionThumbnailViewModel.Intervention.MaintenanceContractId.HasValue)
                        {
                            if (!await UserMessageManager.Dialog.DisplayAlert(AppResources.CancelIntervention1of3, AppResources.ConfirmCancelIntervention,
                                                                              AppResources.Yes, AppResources.No))
                            {
                                break;
                            }

                            var extendDeadlineContract = await UserMessageManager.Dialog.DisplayAlert(AppResources.NextDeadline2of3, AppResources.ExtendDeadlineContractLinkedToIntervention,
                                                                                                      AppResources.Yes, AppResources.No);

                            var disableAutomaticRelaunchContract = await UserMessageManager.Dialog.DisplayAlert(AppResources.AutomaticRelaunch3of3, AppResources.DisableRelaunchContractLinkedToIntervention,
                                                                                                                AppResources.Yes, AppResources.No);
                            // Set only after all three answers, so the busy indicator is off while
                            // the dialogs are shown.
                            IsActionRunning = true;

                            try
                            {
                                // A true result leaves the flag set; only a false result or an
                                // exception clears it.
                                if (!await CancelIntervention(interventionThumbnailViewModel.Intervention, extendDeadlineContract, disableAutomaticRelaunchContract))
                                {
                                    IsActionRunning = false;
                                }
                                
                            }
                            catch
                            {
                                IsActionRunning = false;
                            }

                            // Leaves the switch here so the single-confirmation path below does
                            // not run after the three-dialog path.
                            break;
                        }

                        if (!await UserMessageManager.Dialog.DisplayAlert(AppResources.CancelIntervention, AppResources.ConfirmCancelIntervention,
                                                                          AppResources.Yes, AppResources.No))
                        {
                            break;
                        }

                        // Set after confirmation. As in the contract path, success leaves the flag
                        // as it is.
                        IsActionRunning = true;

                        try
                        {
                            if (!await CancelIntervention(interventionThumbnailViewModel.Intervention))
                            {
                                IsActionRunning = false;
                            }
                            
                        }
                        catch
                        {
                            IsActionRunning = false;
                        }

                        break;
                    // Cancelling the sheet, or a label Convert cannot place, ends the flow with no
                    // dialog.
                    case ActionSheetEnum.Nothing:
                    case ActionSheetEnum.Unknown:
                        break;
                    // These values and any value without its own branch show a not-implemented
                    // alert. Its title is the raw label the user tapped.
                    case ActionSheetEnum.Transfer:
                    case ActionSheetEnum.Mergin:
                    case ActionSheetEnum.Split:
                    case ActionSheetEnum.Mail:
                    case ActionSheetEnum.CreateFollowUp:
                    case ActionSheetEnum.Duplicate:
                    case ActionSheetEnum.EditCommentary:
                    case ActionSheetEnum.ModifyAppointment:
                    case ActionSheetEnum.TransferIntervention:
                    default:
                        await UserMessageManager.Dialog.DisplayAlert(selectedAction, AppResources.FeatureNotYetImplemented, AppResources.Ok);
                        break;
                }
            }
        }

        /// <summary>
        /// Builds the sheet labels in a fixed order: start, schedule, end, report and invoice
        /// actions, customer card, cancel. Each label depends on the read-only configuration, the
        /// user's authorized actions, the appointment state, and whether the user owns or takes
        /// part in the intervention. The invoice and report arguments only change which report and
        /// invoice labels appear. The customer card label is added in every case.
        /// </summary>
        private string[] CreateButtonsActionForIntervention(InterventionThumbnailViewModel interventionThumbnailViewModel,
                                                            IRight<IInvoice> invoice,
                                                            IRight<IInterventionReport> interventionReport)
        {
            var intervention = interventionThumbnailViewModel.Intervention;

            // Ownership compares the owner's id with the thumbnail's connected user id. A null
            // owner gives false; a null connected user makes the right side null.
            var createdByConnectedUser = intervention.Owner != null && intervention.Owner.Id == interventionThumbnailViewModel.ConnectedUser?.Id;

            // Cancelled appointments (a replaced one is cancelled too) do not make the user a participant.
            // Appointments with no repairman are skipped.
            var hasOneAppointmentForConnectedUser = intervention.AllAppointments.Any(a => !a.Status.OneOf(AppointmentStatusEnum.Cancelled) &&
                                                                a.RepairmanId.HasValue && a.RepairmanId == interventionThumbnailViewModel.ConnectedUser?.Id);

            // Start and Schedule are added in that order, each needing a non-read-only
            // configuration plus its own right. AppendIf returns the list, which is how the two
            // calls chain.
            var result = new List<string>().AppendIf(!Configuration.IsReadonly && AuthorizedActions.Contains(UserAuthorizedActionEnum.StartInterventionsMobile), AppResources.ActionStartAnAppointment)
                                           .AppendIf(!Configuration.IsReadonly && AuthorizedActions.Contains(UserAuthorizedActionEnum.ScheduleInterventionsMobile), AppResources.ActionScheduleAppointment);

            // End is offered only after at least one ended appointment and with none still in
            // progress. With planned appointments left, a multi-repairmen intervention needs both
            // the finish right and the right to edit other collaborators' entries, while a
            // single-repairman intervention needs finish plus schedule. With nothing planned, the
            // finish right alone suffices.
            if (interventionThumbnailViewModel.HasOneEndedAppointment)
            {
                if (!intervention.IsRemainsInProgressAppointments)
                {
                    if (intervention.IsRemainsPlannedAppointments)
                    {
                        if (intervention.IsMultiRepairmen)
                        {
                            result.AppendIf(AuthorizedActions.AllOf(UserAuthorizedActionEnum.FinishInterventionsMobile, UserAuthorizedActionEnum.EditEntriesOtherCollaborators),
                                            AppResources.ActionEndOfIntervention);
                        }
                        else
                        {
                            result.AppendIf(AuthorizedActions.AllOf(UserAuthorizedActionEnum.FinishInterventionsMobile, UserAuthorizedActionEnum.ScheduleInterventionsMobile),
                                            AppResources.ActionEndOfIntervention);
                        }
                    }
                    else
                    {
                        result.AppendIf(AuthorizedActions.Contains(UserAuthorizedActionEnum.FinishInterventionsMobile),
                                                                   AppResources.ActionEndOfIntervention);
                        
                    }
                }

                // With an ended appointment, the owner or any participant gets the report and
                // invoice actions from the two Build helpers, each added only when its helper
                // returns true. Anyone else holding the schedule or start right gets only show
                // buttons, and each needs its view or manage right plus a fetched item.
                if (createdByConnectedUser || hasOneAppointmentForConnectedUser)
                {
                    if (BuildInterventionReportActions(interventionReport, intervention.Status, out var actionInterventionReports))
                    {
                        result.AddRange(actionInterventionReports);
                    }

                    if (BuildInvoiceActions(invoice, interventionReport, intervention.Status, out var actionInvoices))
                    {
                        result.AddRange(actionInvoices);
                    }
                }
                else if (AuthorizedActions.OneOf(UserAuthorizedActionEnum.ScheduleInterventionsMobile, UserAuthorizedActionEnum.StartInterventionsMobile))
                {
                    result.AppendIf(AuthorizedActions.OneOf(UserAuthorizedActionEnum.ViewInterventionReports, UserAuthorizedActionEnum.ManageInterventionReports) && interventionReport.IsRight,
                                    AppResources.ActionShowInterventionReport)
                          .AppendIf(AuthorizedActions.OneOf(UserAuthorizedActionEnum.ViewInvoices, UserAuthorizedActionEnum.ManageInvoices) && invoice.IsRight,
                                    AppResources.ActionShowInvoice);
                }
            }
            else
            {
                // Without an ended appointment, only the owner gets the Build helpers' actions;
                // being a participant is not enough here. Other users with the schedule or start
                // right again get only the show buttons.
                if (createdByConnectedUser)
                {
                    if (BuildInterventionReportActions(interventionReport, intervention.Status, out var actionInterventionReports))
                    {
                        result.AddRange(actionInterventionReports);
                    }

                    if (BuildInvoiceActions(invoice, interventionReport, intervention.Status, out var actionInvoices))
                    {
                        result.AddRange(actionInvoices);
                    }
                }
                else if (AuthorizedActions.OneOf(UserAuthorizedActionEnum.ScheduleInterventionsMobile, UserAuthorizedActionEnum.StartInterventionsMobile))
                {
                    result.AppendIf(AuthorizedActions.OneOf(UserAuthorizedActionEnum.ViewInterventionReports, UserAuthorizedActionEnum.ManageInterventionReports) && interventionReport.IsRight,
                                    AppResources.ActionShowInterventionReport)
                          .AppendIf(AuthorizedActions.OneOf(UserAuthorizedActionEnum.ViewInvoices, UserAuthorizedActionEnum.ManageInvoices) && invoice.IsRight,
                                    AppResources.ActionShowInvoice);
                }
            }

            // Added unconditionally, so the sheet always has at least this label besides the
            // cancel button.
            result.Add(AppResources.ActionCustomerCard);

            // Cancel is never offered in read-only configuration. With appointments in progress or
            // planned, a multi-repairmen intervention needs both the multi-repairmen cancel right
            // and the collaborator edit right, while a single-repairman one needs cancel plus
            // schedule. Otherwise the matching cancel right alone is enough.
            if (!Configuration.IsReadonly)
            {
                if (intervention.IsRemainsInProgressAppointments || intervention.IsRemainsPlannedAppointments)
                {
                    if (intervention.IsMultiRepairmen)
                    {
                        result.AppendIf(AuthorizedActions.AllOf(UserAuthorizedActionEnum.CancelAppointmentsInMultiRepairmenMobile, UserAuthorizedActionEnum.EditEntriesOtherCollaborators),
                                        AppResources.ActionCancelIntervention);
                    }
                    else
                    {
                        result.AppendIf(AuthorizedActions.AllOf(UserAuthorizedActionEnum.CancelAppointmentsMobile, UserAuthorizedActionEnum.ScheduleInterventionsMobile),
                                        AppResources.ActionCancelIntervention);
                    }
                }
                else
                {
                    if (intervention.IsMultiRepairmen)
                    {
                        result.AppendIf(AuthorizedActions.Contains(UserAuthorizedActionEnum.CancelAppointmentsInMultiRepairmenMobile),
                                        AppResources.ActionCancelIntervention);
                    }
                    else
                    {
                        result.AppendIf(AuthorizedActions.Contains(UserAuthorizedActionEnum.CancelAppointmentsMobile),
                                        AppResources.ActionCancelIntervention);
                    }
                }
            }

            // Copied to an array because the dialog takes the labels as an array.
            return result.ToArray();
        }
    }
}
