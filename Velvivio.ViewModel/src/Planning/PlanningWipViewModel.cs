/*
 * Runs the work-in-progress planning list and the action sheet shown for each intervention in it.
 * The base class gets a loader that calls GetWipInterventions with the user and range. This class
 * adds the per-task menu. Tapping a task sends intervention thumbnails to
 * DisplayActionForIntervention, which checks the customer, loads the invoice and intervention
 * report only when the user holds the matching rights, builds the button labels, shows the sheet
 * and acts on the label chosen. IsActionRunning marks busy periods and can also be set from
 * outside through the action-in-progress binding made in the constructor. Ending an intervention
 * can open a second sheet for document actions after default items and PDFs are generated.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Velvivio.Model.Appointment.Status;
using Velvivio.Model.Document;
using Velvivio.Model.Intervention.Type;
using Velvivio.Model.Invoice;
using Velvivio.Model.InterventionReport;
using Velvivio.Model.User;
using Velvivio.Model.User.AuthorizedAction;
using Velvivio.Model.UserSummary;
using Velvivio.Resource;
using Velvivio.Service.Cache;
using Velvivio.Service.Event;
using Velvivio.Service.Intervention;
using Velvivio.Service.Intervention.Attachment;
using Velvivio.Service.Intervention.CustomField;
using Velvivio.Service.Intervention.Equipment;
using Velvivio.Service.InterventionReport;
using Velvivio.Service.InterventionType;
using Velvivio.Service.Invoice;
using Velvivio.Service.Messaging.Cache;
using Velvivio.Service.Messaging.Event;
using Velvivio.Service.Appointment;
using Velvivio.Service.Cache.Network;
using Velvivio.Service.User;
using Velvivio.Toolkit;
using Velvivio.Toolkit.ActionSheet;
using Velvivio.Toolkit.Extensions;
using Velvivio.Toolkit.Messaging.Application;
using Velvivio.Toolkit.Planning;
using Velvivio.Toolkit.UserMessage;
using Velvivio.ViewModel.Appointment;
using Velvivio.ViewModel.Intervention;
using Velvivio.ViewModel.Messaging.Appointment;
using Velvivio.ViewModel.Messaging.ActionInProgress;
using Velvivio.ViewModel.Messaging.Customer;
using Velvivio.ViewModel.Navigation;
using Velvivio.ViewModel.ScheduledTask;
using Xamarin.Forms;

namespace Velvivio.ViewModel.Planning
{
    /// <summary>
    /// Planning view model for interventions in progress, adding an action menu per intervention on
    /// top of the status-filtered list behaviour of the base class.
    /// </summary>
    public class PlanningWipViewModel : PlanningForStatusViewModelBase, IPlanningWipViewModel
    {
        /// <summary>
        /// Static token, so every instance of this view model shares one object; it is passed to
        /// the base as the subscriber identity and keys the action-in-progress binding below.
        /// </summary>
        private static readonly object Subscriber = new object();

        /// <summary>
        /// Used only on the end-of-intervention path, to find the intervention type whose name
        /// matches the updated intervention.
        /// </summary>
        private readonly IInterventionTypeService _interventionTypeService;
        private bool _isEndOfList;

        /// <summary>
        /// Passes every service through to the base, together with false, the shared Subscriber and
        /// a loader lambda that ignores its middle argument and asks for the WIP interventions of
        /// the given user and range.
        /// </summary>
        public PlanningWipViewModel(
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
                (user, _, range) => interventionService.GetWipInterventions(user, range),
                userService)
        {
            _interventionTypeService = interventionTypeService;

            // Starts idle and marked as end of list; the IsEndOfList setter also refreshes
            // LoadOnDemandCommand, and its null check skips that refresh when the command has not
            // been created yet.
            IsActionRunning = false;
            IsEndOfList = true;

            // Messages sent through the action-in-progress service for this subscriber set
            // IsActionRunning, marshalled to the main thread because the property feeds bound UI.
            // Handlers further down send false through this channel to clear the busy state from
            // callbacks.
            ActionInProgressMessagingService.BindAction(Subscriber, (_, run) => Device.BeginInvokeOnMainThread(() => IsActionRunning = run));
        }

        /// <summary>
        /// Each set stores the value, notifies listeners and makes LoadOnDemandCommand re-query
        /// whether it can run, so any can-execute rule that reads this flag sees the new value at
        /// once.
        /// </summary>
        public sealed override bool IsEndOfList
        {
            get => _isEndOfList;
            set
            {
                // Stored before notifying, so listeners read the new value; there is no equality
                // check, so every assignment notifies even when the value is unchanged.
                _isEndOfList = value;
                RaisePropertyChanged();

                LoadOnDemandCommand?.ChangeCanExecute();
            }
        }

        /// <summary>
        /// Plain auto-property override, so it starts at zero until the base or a caller sets it.
        /// </summary>
        protected override int InterventionCountStart { get; set; }

        /// <summary>
        /// Only intervention thumbnails get a menu; any other kind of scheduled task is ignored
        /// without a message.
        /// </summary>
        public async Task DisplayActionForTask(ScheduledTaskThumbnailViewModel scheduledTaskThumbnailViewModel)
        {
            if (scheduledTaskThumbnailViewModel is InterventionThumbnailViewModel interventionThumbnailViewModel)
                await DisplayActionForIntervention(interventionThumbnailViewModel);
        }

        /// <summary>
        /// Validates the customer, loads the documents the user may act on, builds and shows the
        /// action sheet, then runs the chosen action, setting IsActionRunning around the slow work
        /// of each branch.
        /// </summary>
        private async Task DisplayActionForIntervention(InterventionThumbnailViewModel interventionThumbnailViewModel)
        {
            // An unknown customer stops the flow before any loading; Environment.NewLine is passed
            // as the format argument of the message.
            if (interventionThumbnailViewModel.IsCustomerUnknown)
            {
                await UserMessageManager.Dialog.DisplayAlert(AppResources.UnknownCustomer, string.Format(AppResources.UnableGetCustomerForIntervention, Environment.NewLine), AppResources.Ok);
                return;
            }

            // Because of short-circuit evaluation the confirmation appears only for blocked
            // customers, and the flow goes on only if the user answers Yes.
            if (interventionThumbnailViewModel.Intervention.Customer.IsBlocked && !await UserMessageManager.Dialog.DisplayAlert(AppResources.BlockedCustomer, AppResources.DoYouWantContinueWithBlockedCustomer, AppResources.Yes, AppResources.No))
                return;

            IsActionRunning = true;

            // Holding either of the two rights is enough to fetch. Without them a Left value
            // stands in, so IsRight is false and every invoice check below treats the invoice as
            // absent. The intervention report below follows the same rule with its own rights.
            var invoice = AuthorizedActions.OneOf(UserAuthorizedActionEnum.ManageInvoices, UserAuthorizedActionEnum.ValidateInvoicesInMultiRepairmen)
                ? (await InvoiceService.GetByInterventionId(interventionThumbnailViewModel.InterventionId, true).RunOnThread()).ToR()
                : Either.Left<IInvoice>();

            var interventionReport = AuthorizedActions.OneOf(UserAuthorizedActionEnum.ManageInterventionReports, UserAuthorizedActionEnum.ValidateInterventionReportsInMultiRepairmen)
                ? (await InterventionReportService.GetByInterventionId(interventionThumbnailViewModel.InterventionId, true).RunOnThread()).ToR()
                : Either.Left<IInterventionReport>();

            // Cleared before the sheet is shown; each branch that does slow work sets it again.
            IsActionRunning = false;

            // The labels depend on the appointment status, the rights and whether an invoice or
            // report was found above; the label the user picks is what comes back from the sheet.
            var buttons = CreateButtonsActionForIntervention(interventionThumbnailViewModel, invoice, interventionReport);

            var action = await UserMessageManager.Dialog.DisplayActionSheet(interventionThumbnailViewModel.CustomerName, AppResources.ActionNothing, null, buttons);

            // ActionSheetHelper maps the returned label to an enum value; the cancel label
            // AppResources.ActionNothing is passed to the sheet as its cancel button.
            switch (ActionSheetHelper.Convert(action))
            {
                // On a successful suspend the thumbnail is refreshed and the list is re-sorted by
                // status, then by start time, so the task moves to its new status group.
                case ActionSheetEnum.SuspendCurrentAppointment:
                    IsActionRunning = true;
                    try
                    {
                        if (await SuspendAppointment(interventionThumbnailViewModel.Intervention))
                        {
                            interventionThumbnailViewModel.UpdateUi();
                            ScheduledTasksList.Sort(vm => vm.SortTaskByStatus(), vm => vm.SortTaskByStartDateTime(), true);

                            IsActionRunning = false;
                        }
                    }
                    catch
                    {
                        // Any exception is swallowed; only the busy flag is reset.
                        IsActionRunning = false;
                    }

                    break;
                // Mirrors the suspend branch, with ResumeAppointment in place of
                // SuspendAppointment.
                case ActionSheetEnum.ResumeCurrentAppointment:
                    IsActionRunning = true;
                    try
                    {
                        if (await ResumeAppointment(interventionThumbnailViewModel.Intervention))
                        {
                            interventionThumbnailViewModel.UpdateUi();
                            ScheduledTasksList.Sort(vm => vm.SortTaskByStatus(), vm => vm.SortTaskByStartDateTime(), true);

                            IsActionRunning = false;
                        }
                    }
                    catch
                    {
                        IsActionRunning = false;
                    }

                    break;
                // Here the busy flag is cleared only when EndAppointment returns false or throws.
                case ActionSheetEnum.EndCurrentAppointment:
                    IsActionRunning = true;
                    try
                    {
                        if (!await EndAppointment(interventionThumbnailViewModel.Intervention))
                            IsActionRunning = false;
                    }
                    catch
                    {
                        IsActionRunning = false;
                    }

                    break;
                // The appointment-added handler is bound before navigating, so it is in place when
                // the calendar reports the new appointment.
                case ActionSheetEnum.ScheduleNewAppointment:
                    IsActionRunning = true;
                    try
                    {
                        AppointmentMessagingService.BindAppointmentAdded(async (_, arg) =>
                        {
                            // A Left argument carries the new appointment, which is linked to this
                            // intervention; if that succeeds the home page is shown, otherwise the
                            // busy state is cleared. A Right argument means the calendar failed,
                            // and the user is told.
                            if (arg.IsLeft)
                            {
                                if (await NewAnotherAppointment(interventionThumbnailViewModel.Intervention, arg.L))
                                    await NavigationManager.ShowHome(true);
                                else
                                {
                                    IsActionRunning = false;
                                    // Also clears the flag for every view model bound to the
                                    // shared subscriber through the constructor binding.
                                    ActionInProgressMessagingService.OnAction(this, false);
                                }
                            }
                            else
                            {
                                await UserMessageManager.Dialog.DisplayAlert(AppResources.ActionScheduleNewAppointment, AppResources.NewAppointmentFailed, AppResources.Ok);

                                IsActionRunning = false;
                                ActionInProgressMessagingService.OnAction(this, false);
                            }
                        });
                        await NavigationManager.ShowCalendarForIntervention(interventionThumbnailViewModel.Intervention, null, false, true);
                    }
                    catch
                    {
                        IsActionRunning = false;
                    }

                    break;
                // Confirmation text depends on the remaining planned appointments: with a count of
                // 2 the plural warning is shown, with 1 the singular one, and with none a plain
                // end confirmation. Answering No leaves without setting the busy flag.
                case ActionSheetEnum.EndIntervention:
                    if (interventionThumbnailViewModel.Intervention.IsRemainsPlannedAppointments)
                    {
                        var msg = interventionThumbnailViewModel.Intervention.RemainsPlannedAppointmentsCount > 1
                            ? AppResources.OtherAppointmentsWillBeCanceled
                            : AppResources.OtherAppointmentWillBeCanceled;

                        if (!await UserMessageManager.Dialog.DisplayAlert(AppResources.ActionEndOfIntervention, msg, AppResources.Yes, AppResources.No))
                            break;
                    }
                    else if (!await UserMessageManager.Dialog.DisplayAlert(AppResources.ActionEndOfIntervention, AppResources.ConfirmEndIntervention, AppResources.Yes, AppResources.No))
                        break;

                    IsActionRunning = true;
                    try
                    {
                        // A Right result holding true leads to the post-end flow and a NotPlanned
                        // cache refresh; Right holding false refreshes only the Wip cache. A Left
                        // result just clears the busy flag.
                        var res = await EndIntervention(interventionThumbnailViewModel.Intervention);

                        if (res.IsRight)
                        {
                            if (res.R)
                            {
                                // The intervention is read again so the status used for the
                                // post-end buttons is the one after ending.
                                var interventionUpdated = await InterventionService.Get(interventionThumbnailViewModel.InterventionId, true);

                                if (interventionUpdated.IsRight)
                                {
                                    // The buttons are built from the new status together with the
                                    // invoice and report loaded before the first sheet.
                                    var postActionButtons = CreatePostActionButtonsForIntervention(interventionUpdated.R.Status, invoice, interventionReport);

                                    // Default items and PDFs are generated only when at least one
                                    // post-end action is offered.
                                    if (postActionButtons.Any())
                                    {
                                        //Generate items and update pdf
                                        var users = await UserService.GetUsers();
                                        var interventionTypes = await _interventionTypeService.Get().RunOnThread();
                                        // Types are matched by name; if none matches, null is
                                        // passed on to the item services.
                                        var interventionType = interventionTypes.FirstOrDefault(x => x.Name == interventionUpdated.R.Type.Name);
                                        // Null when no user is connected; otherwise a summary of
                                        // the connected user is passed as the author of the
                                        // generated items.
                                        var currentUser = ConnectedUser == null
                                            ? null
                                            : new UserSummary(ConnectedUser);
                                        // Groups ended appointments that have a repairman by
                                        // repairman id. For example, ended A and B for repairman 1
                                        // and started C for repairman 2 give one group for 1
                                        // holding A and B. GroupBy is deferred, so each service
                                        // that enumerates it runs the query again.
                                        var appointmentsByRepairmen = interventionUpdated.R.AllAppointments
                                            .Where(a => a.Status == AppointmentStatusEnum.Ended && a.RepairmanId.HasValue)
                                            .GroupBy(a => a.RepairmanId.Value);

                                        // The choice is made here but acted on only after the
                                        // default items and PDFs below are done, so an edit opens
                                        // on the updated documents.
                                        var postAction = await UserMessageManager.Dialog.DisplayActionSheet(AppResources.WhatDoYouWantForIntervention, AppResources.ActionNothing, null, postActionButtons);

                                        if (invoice.IsRight)
                                        {
                                            // Labor items are added first, then travel items. The
                                            // &= operator evaluates both calls, and the PDF is
                                            // regenerated only when both report success.
                                            var result = await InvoiceItemService.AddDefaultLaborPriceItems(invoice.R.Id, users, appointmentsByRepairmen, interventionUpdated.R, interventionType, currentUser).RunOnThread();

                                            result &= await InvoiceItemService.AddDefaultTravelPackageItems(invoice.R.Id, users, appointmentsByRepairmen, interventionUpdated.R, interventionType, currentUser).RunOnThread();

                                            if (result)
                                                await InvoiceService.GeneratePdf(invoice.R.Id).RunOnThread();
                                        }

                                        if (interventionReport.IsRight)
                                        {
                                            // Same labor-then-travel sequence as for the invoice,
                                            // here on the intervention report, with its PDF
                                            // regenerated only if both additions succeed.
                                            var result = await InterventionReportItemService.AddDefaultLaborPriceItems(interventionReport.R.Id, users, appointmentsByRepairmen, interventionUpdated.R, interventionType, currentUser).RunOnThread();

                                            result &= await InterventionReportItemService.AddDefaultTravelPackageItems(interventionReport.R.Id, users, appointmentsByRepairmen, interventionUpdated.R, interventionType, currentUser).RunOnThread();

                                            if (result)
                                                await InterventionReportService.GeneratePdf(interventionReport.R.Id).RunOnThread();
                                        }

                                        // These branches set the busy state through the messaging
                                        // service instead of the property, so the change reaches
                                        // the constructor binding on the main thread; each finally
                                        // clears it again.
                                        switch (ActionSheetHelper.Convert(postAction))
                                        {
                                            case ActionSheetEnum.CreateInvoice:
                                                ActionInProgressMessagingService.OnAction(this, true);
                                                try
                                                {
                                                    // With an existing report the user must confirm;
                                                    // break inside try still runs the finally block.
                                                    if (interventionReport.IsRight &&
                                                        !await UserMessageManager.Dialog.DisplayAlert(
                                                            AppResources.Invoice,
                                                            AppResources.ConfirmCreateInvoiceWithExistingReport,
                                                            AppResources.Yes,
                                                            AppResources.No))
                                                        break;

                                                    // The invoice is created from the freshly read
                                                    // intervention rather than the thumbnail's copy.
                                                    var id = await InvoiceService.Create(interventionUpdated.R, ConnectedUser).RunOnThread();
                                                    if (id.IsRight)
                                                        await NavigationManager.ShowEditInvoice(id.R, ViewSourceEnum.Planning);
                                                }
                                                finally
                                                {
                                                    ActionInProgressMessagingService.OnAction(this, false);
                                                }

                                                break;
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
                                            case ActionSheetEnum.CreateInterventionReport:
                                                ActionInProgressMessagingService.OnAction(this, true);
                                                try
                                                {
                                                    var id = await InterventionReportService.Create(interventionUpdated.R, ConnectedUser).RunOnThread();
                                                    if (id.IsRight)
                                                        await NavigationManager.ShowEditInterventionReport(id.R, ViewSourceEnum.Planning);
                                                }
                                                finally
                                                {
                                                    ActionInProgressMessagingService.OnAction(this, false);
                                                }

                                                break;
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
                                        }
                                    }
                                }

                                // Runs whenever the end succeeded, whatever was chosen in the
                                // second sheet and even when the re-read failed.
                                CacheMessagingService.OnRefreshCache(this, PlanningViewEnum.NotPlanned);
                            }
                            else
                                CacheMessagingService.OnRefreshCache(this, PlanningViewEnum.Wip);
                        }
                        else
                            IsActionRunning = false;
                    }
                    catch
                    {
                        IsActionRunning = false;
                    }

                    break;
                // Creates from the thumbnail's intervention. When a report exists, a No answer
                // ends the branch without creating anything.
                case ActionSheetEnum.CreateInvoice:
                    IsActionRunning = true;

                    try
                    {
                        if (interventionReport.IsRight)
                        {
                            if (await UserMessageManager.Dialog.DisplayAlert(AppResources.Invoice, AppResources.ConfirmCreateInvoiceWithExistingReport, AppResources.Yes, AppResources.No))
                            {
                                var id = await InvoiceService.Create(interventionThumbnailViewModel.Intervention, ConnectedUser).RunOnThread();
                                if (id.IsRight)
                                    await NavigationManager.ShowEditInvoice(id.R, ViewSourceEnum.Planning);
                            }
                        }
                        else
                        {
                            var id = await InvoiceService.Create(interventionThumbnailViewModel.Intervention, ConnectedUser).RunOnThread();
                            if (id.IsRight)
                                await NavigationManager.ShowEditInvoice(id.R, ViewSourceEnum.Planning);
                        }
                    }
                    finally
                    {
                        // Runs on every exit path, including an exception from Create or
                        // navigation.
                        IsActionRunning = false;
                    }

                    break;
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
                // When a cached request exists for the invoice, an alert is shown instead of the
                // PDF; without an invoice the user is told the PDF cannot be shown.
                case ActionSheetEnum.DisplayInvoice:
                    IsActionRunning = true;

                    try
                    {
                        if (invoice.IsRight)
                        {
                            if (await IsInvoiceRequestExistInCache(invoice.R))
                                await UserMessageManager.Dialog.DisplayAlert(AppResources.Invoice, AppResources.DisplayInvoiceNotAvailable, AppResources.Ok);
                            else
                                await NavigationManager.ShowInvoicePdf(invoice.R.Id);
                        }
                        else
                            await UserMessageManager.Dialog.DisplayAlert(AppResources.Invoice, AppResources.UnableDisplayPdfInvoice, AppResources.Ok);
                    }
                    finally
                    {
                        IsActionRunning = false;
                    }

                    break;
                // Unlike invoice creation, a report is created without any confirmation.
                case ActionSheetEnum.CreateInterventionReport:
                    IsActionRunning = true;

                    try
                    {
                        var id = await InterventionReportService.Create(interventionThumbnailViewModel.Intervention, ConnectedUser).RunOnThread();
                        if (id.IsRight)
                            await NavigationManager.ShowEditInterventionReport(id.R, ViewSourceEnum.Planning);
                    }
                    finally
                    {
                        IsActionRunning = false;
                    }

                    break;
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
                // Same flow as displaying an invoice, using the report's cache check and PDF view.
                case ActionSheetEnum.DisplayInterventionReport:
                    IsActionRunning = true;

                    try
                    {
                        if (interventionReport.IsRight)
                        {
                            if (await IsInterventionReportExistInCache(interventionReport.R))
                                await UserMessageManager.Dialog.DisplayAlert(AppResources.InterventionReport, AppResources.DisplayInterventionReportNotAvailable, AppResources.Ok);
                            else
                                await NavigationManager.ShowInterventionReportPdf(interventionReport.R.Id);
                        }
                        else
                            await UserMessageManager.Dialog.DisplayAlert(AppResources.Invoice, AppResources.UnableDisplayPdfInvoice, AppResources.Ok);
                    }
                    finally
                    {
                        IsActionRunning = false;
                    }

                    break;
                // Opens the customer card without setting the busy flag.
                case ActionSheetEnum.CustomerCard:
                    await NavigationManager.ShowCustomer(interventionThumbnailViewModel.CustomerId);
                    break;
                // The cancel label and an unrecognised conversion both end with no action.
                case ActionSheetEnum.Nothing:
                case ActionSheetEnum.None:
                    break;
                // Any other recognised action echoes its label as the alert title.
                default:
                    await UserMessageManager.Dialog.DisplayAlert(action, AppResources.FeatureNotYetImplemented, AppResources.Ok);
                    break;
            }
        }

        /// <summary>
        /// Label order is suspend or resume, end of appointment, schedule, end of intervention,
        /// report actions, invoice actions, then the customer card. In read-only configuration the
        /// first four groups are skipped. The end-of-appointment label is offered when planned
        /// appointments remain or the user may finish interventions.
        /// </summary>
        private string[] CreateButtonsActionForIntervention(InterventionThumbnailViewModel interventionThumbnailViewModel, IRight<IInvoice> invoice, IRight<IInterventionReport> interventionReport)
        {
            var intervention = interventionThumbnailViewModel.Intervention;
            var actions = new List<string>();

            if (!Configuration.IsReadonly)
            {
                // Current appointment status
                switch (intervention.CurrentAppointment.Status)
                {
                    // Started offers suspend and OnBreak offers resume, both only with the pause
                    // right; other statuses add neither.
                    case AppointmentStatusEnum.Started:
                        actions.AppendIf(AuthorizedActions.Contains(UserAuthorizedActionEnum.PauseInterventionsMobile), AppResources.ActionSuspendAppointment);

                        break;
                    case AppointmentStatusEnum.OnBreak:
                        actions.AppendIf(AuthorizedActions.Contains(UserAuthorizedActionEnum.PauseInterventionsMobile), AppResources.ActionResumeAppointment);

                        break;
                }

                // End
                actions.AppendIf(intervention.IsRemainsPlannedAppointments || AuthorizedActions.Contains(UserAuthorizedActionEnum.FinishInterventionsMobile), AppResources.ActionEndOfAppointment);

                // New
                actions.AppendIf(AuthorizedActions.Contains(UserAuthorizedActionEnum.ScheduleInterventionsMobile), AppResources.ActionScheduleNewAppointment);

                // Last
                if (!intervention.IsRemainsInProgressAppointments)
                {
                    // End of intervention is offered only when no appointment is still in
                    // progress. With planned appointments left, a multi-repairmen intervention
                    // also needs the right to edit other collaborators' entries, and a
                    // single-repairman one needs the scheduling right.
                    if (intervention.IsRemainsPlannedAppointments)
                    {
                        if (intervention.IsMultiRepairmen)
                            actions.AppendIf(AuthorizedActions.AllOf(
                                    UserAuthorizedActionEnum.FinishInterventionsMobile, UserAuthorizedActionEnum.EditEntriesOtherCollaborators),
                                AppResources.ActionEndOfIntervention);
                        else
                            actions.AppendIf(AuthorizedActions.AllOf(
                                    UserAuthorizedActionEnum.FinishInterventionsMobile, UserAuthorizedActionEnum.ScheduleInterventionsMobile),
                                AppResources.ActionEndOfIntervention);
                    }
                    else
                    {
                        // With no planned appointments left, the finish right alone is enough.
                        actions.AppendIf(
                            AuthorizedActions.Contains(UserAuthorizedActionEnum.FinishInterventionsMobile),
                            AppResources.ActionEndOfIntervention);
                    }
                }
            }

            // The builders add their labels only when they return true; the invoice builder also
            // receives the report result, so what it offers can depend on it.
            if (BuildInterventionReportActions(interventionReport, intervention.Status, out var reportActions))
                actions.AddRange(reportActions);

            if (BuildInvoiceActions(invoice, interventionReport, intervention.Status, out var invoiceActions))
                actions.AddRange(invoiceActions);

            // Always added, so the sheet always has at least one action besides cancel.
            actions.Add(AppResources.ActionCustomerCard);

            return actions.ToArray();
        }
    }
}
