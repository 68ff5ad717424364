/*
 * Drives the to-do planning list: it loads the user's to-do scheduled tasks in pages, shows a
 * permission-dependent action sheet when a task is tapped, and runs the chosen action. A tap
 * enters through DisplayActionForTask, which dispatches interventions and events to their own
 * handlers. Those handlers build button labels from the user's authorized actions and the task's
 * state, convert the picked label back to an ActionSheetEnum, and call the matching base-class
 * operation. IsActionRunning is the shared busy flag that every long-running branch sets and
 * clears. Paging state lives in InterventionCountStart and IsEndOfList, which LoadOnDemand
 * advances.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Velvivio.Model.Intervention;
using Velvivio.Model.Event;
using Velvivio.Model.User;
using Velvivio.Model.User.AuthorizedAction;
using Velvivio.Model.Appointment;
using Velvivio.Model.Appointment.Status;
using Velvivio.Model.Document;
using Velvivio.Resource;
using Xamarin.Forms;
using Velvivio.Model.Invoice;
using Velvivio.Model.InterventionReport;
using Velvivio.Model.ScheduledTask;
using Velvivio.Service.Intervention.Notifier;
using Velvivio.Toolkit;
using Velvivio.Toolkit.Command;
using Velvivio.Toolkit.Extensions;
using Velvivio.Toolkit.ActionSheet;
using Velvivio.ViewModel.Intervention;
using Velvivio.ViewModel.Event;
using Velvivio.ViewModel.ScheduledTask.Factory;
using Velvivio.ViewModel.Messaging.Appointment;
using Velvivio.ViewModel.Messaging.ActionInProgress;
using Velvivio.ViewModel.Messaging.Customer;
using Velvivio.ViewModel.Navigation;
using Velvivio.Service.Appointment;
using Velvivio.Service.Cache;
using Velvivio.Service.Cache.Network;
using Velvivio.Service.Event;
using Velvivio.Service.Intervention;
using Velvivio.Service.Intervention.Attachment;
using Velvivio.Service.Intervention.CustomField;
using Velvivio.Service.Intervention.Equipment;
using Velvivio.Service.InterventionReport;
using Velvivio.Service.Invoice;
using Velvivio.Service.Messaging.Cache;
using Velvivio.Service.Messaging.Event;
using Velvivio.Service.ScheduledTask;
using Velvivio.Service.User;
using Velvivio.Toolkit.UserMessage;
using Velvivio.ViewModel.ScheduledTask;
using Velvivio.Toolkit.Messaging.Application;
using InstallationReport = Velvivio.Model.InterventionReport.IInterventionReport;

namespace Velvivio.ViewModel.Planning
{
    public class PlanningTodoViewModel : PlanningForStatusViewModelBase, IPlanningTodoViewModel
    {
        /// <summary>
        /// One shared subscriber token for all instances. It is handed to the base constructor and
        /// to BindAction, so both registrations use the same identity.
        /// </summary>
        private static readonly object Subscriber = new object ();

        /// <summary>
        /// Kept in a field so UpdateNewTodoTasks can broadcast the new-task count.
        /// </summary>
        private readonly IApplicationMessagingService _applicationMessagingService;

        private IUser _connectedUser;

        private bool _isEndOfList;

        /// <summary>
        /// All services go straight to the base class. The extra arguments fix this view model to
        /// to-do tasks: a literal true, the shared Subscriber, and a fetch lambda over
        /// IScheduledTaskService.GetToDoScheduledTasks that takes (user, date, range).
        /// </summary>
        public PlanningTodoViewModel(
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
            IScheduledTaskService scheduledTaskService)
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
                true,
                Subscriber,
                (user, date, range) => scheduledTaskService.GetToDoScheduledTasks(user, date, range),
                userService)
        {
            _applicationMessagingService = applicationMessagingService;

            // The to-do tasks loaded for a day become the notifier's known tasks, so it only
            // reports tasks the user has not seen yet.
            CallbackWhenScheduledTasksUpdated = UpdateNewTodoTasks;
            // Execution is gated by CanOpenCreateScheduledTask, which depends on the user's
            // rights. ConnectedUser's setter therefore re-evaluates it whenever the user changes.
            OpenCreateScheduledTaskCommand = new AsyncCommand(OpenCreateScheduledTask, CanOpenCreateScheduledTask);

            IsActionRunning = false;
            // The list starts marked as fully loaded, so load-on-demand is disabled until a
            // refresh reports more pages.
            IsEndOfList = true;

            // Lets other components toggle this list's busy indicator through the
            // action-in-progress channel. OnActionInProgress marshals each message onto the UI
            // thread.
            ActionInProgressMessagingService.BindAction(Subscriber, OnActionInProgress);
        }

        /// <summary>
        /// Replacing the user changes which actions are authorized. The setter raises change
        /// notifications for the three permission flags and refreshes the create command. The
        /// null-conditional call covers a setter that runs before the constructor has assigned the
        /// command.
        /// </summary>
        public override IUser ConnectedUser
        {
            get => _connectedUser;
            set
            {
                _connectedUser = value;
                RaisePropertyChanged (nameof (CanShowCustomers));
                RaisePropertyChanged (nameof (CanCreateIntervention));
                RaisePropertyChanged (nameof (CanCreateEvent));
                OpenCreateScheduledTaskCommand?.ChangeCanExecute ();
            }
        }

        /// <summary>
        /// The setter raises its own change notification and refreshes LoadOnDemandCommand, so
        /// load-on-demand is enabled exactly when more pages remain. The constructor sets this
        /// property while the command may still be null, which is why the call is null-conditional.
        /// </summary>
        public sealed override bool IsEndOfList
        {
            get => _isEndOfList;
            set
            {
                _isEndOfList = value;
                RaisePropertyChanged (nameof (IsEndOfList));
                LoadOnDemandCommand?.ChangeCanExecute ();
            }
        }

        /// <summary>
        /// The three Can* flags are recomputed on every read from AuthorizedActions. Nothing is
        /// cached, so they only need a change notification to stay current.
        /// </summary>
        public bool CanShowCustomers => AuthorizedActions.Contains (UserAuthorizedActionEnum.ShowClientsMobile);

        public bool CanCreateIntervention => AuthorizedActions.Contains (UserAuthorizedActionEnum.CreateInterventionsMobile);

        public bool CanCreateEvent => AuthorizedActions.Contains (UserAuthorizedActionEnum.ManageEvents);

        public IAsyncCommand OpenCreateScheduledTaskCommand { get; }

        /// <summary>
        /// Only interventions and events have actions. Any other thumbnail type falls through the
        /// switch and nothing is shown.
        /// </summary>
        public async Task DisplayActionForTask (ScheduledTaskThumbnailViewModel scheduledTaskThumbnailViewModel)
        {
            switch (scheduledTaskThumbnailViewModel)
            {
                case InterventionThumbnailViewModel interventionThumbnailViewModel:
                    await DisplayActionForIntervention (interventionThumbnailViewModel);

                    break;
                case EventThumbnailViewModel eventThumbnailViewModel:
                    await DisplayActionForEvent (eventThumbnailViewModel);
                    break;
            }
        }

        /// <summary>
        /// Running offset into the paged to-do list. LoadOnDemand advances it by the page size
        /// before each request.
        /// </summary>
        protected override int InterventionCountStart { get; set; }

        /// <summary>
        /// Appends the next page of to-do tasks to the list. The offset is raised by 5 before the
        /// request, so the first call asks for Tuple (5, 5) and the next for (10, 5). The second
        /// tuple value is always 5. On a Right result, Item1 becomes IsEndOfList and Item2 holds
        /// the tasks. The finally clears the busy flag even when the fetch throws.
        /// </summary>
        protected override async void LoadOnDemand ()
        {
            try
            {
                IsActionRunning = true;
				InterventionCountStart = InterventionCountStart + 5;

                // RunOnThread moves the fetch off the calling thread. The range argument is
                // wrapped in Either.Right, which selects paging with an offset and a count.
                var scheduledTasksWithEndDate = await FuncGetTasks (ConnectedUser, Date, Either.Right(Tuple.Create(InterventionCountStart, 5))).RunOnThread ();

                if (scheduledTasksWithEndDate.IsRight)
                {
                    IsEndOfList = scheduledTasksWithEndDate.R.Item1;

                    var newTasksViewModel = scheduledTasksWithEndDate.R.Item2.Select (ScheduledTaskThumbnailViewModelFactory.CreateViewModel).ToList ();
                    // Every thumbnail is initialized, and all of them have completed before any
                    // reach the list. The list therefore never shows a half-loaded item.
                    await newTasksViewModel.Select (task => task.Initialize ()).WhenAll();

                    // AddSorted merges the page into the existing list by start date and time
                    // rather than appending it at the end. Tasks from different pages therefore
                    // interleave correctly.
                    ScheduledTasksList.AddSorted (newTasksViewModel, SortTaskByStartDateTime, true);
                }
            }
            finally
            {
                IsActionRunning = false;
            }
        }

        /// <summary>
        /// Shows the action sheet for an intervention. An unknown customer only gets an alert. A
        /// blocked customer must be confirmed first, and declining returns before any data is
        /// loaded. The invoice and the report are then fetched, and they decide which buttons
        /// appear. Each chosen action manages IsActionRunning itself.
        /// </summary>
        private async Task DisplayActionForIntervention (InterventionThumbnailViewModel interventionThumbnailViewModel)
        {
            if (interventionThumbnailViewModel.IsCustomerUnknown)
            {
                // The resource text is formatted with Environment.NewLine, so its placeholder
                // becomes a line break in the alert.
                await UserMessageManager.Dialog.DisplayAlert (AppResources.UnknownCustomer, string.Format (AppResources.UnableGetCustomerForIntervention, Environment.NewLine), AppResources.Ok);
            }
            else
            {
                if (interventionThumbnailViewModel.Intervention.Customer.IsBlocked)
                {
                    if (!await UserMessageManager.Dialog.DisplayAlert (AppResources.BlockedCustomer, AppResources.DoYouWantContinueWithBlockedCustomer, AppResources.Yes, AppResources.No))
                    {
                        return;
                    }
                }

                IsActionRunning = true;
                // The invoice is fetched only when the user may view or manage invoices. Otherwise
                // an empty Left stands in, and the invoice buttons and branches behave as if no
                // invoice exists.
                var invoice = AuthorizedActions.OneOf (UserAuthorizedActionEnum.ViewInvoices, UserAuthorizedActionEnum.ManageInvoices)
                                      ? (await InvoiceService.GetByInterventionId (interventionThumbnailViewModel.InterventionId, true).RunOnThread ()).ToR()
                                      : Either.Left<IInvoice>();

                // Same rule for the intervention report: it is fetched only with the view or
                // manage report right, and is otherwise an empty Left.
                var interventionReport = AuthorizedActions.OneOf (UserAuthorizedActionEnum.ViewInterventionReports, UserAuthorizedActionEnum.ManageInterventionReports)
                                      ? (await InterventionReportService.GetByInterventionId (interventionThumbnailViewModel.InterventionId, true).RunOnThread ()).ToR()
                                      : Either.Left<InstallationReport> ();

                // The busy flag is cleared before the sheet opens, so the user can make a choice
                // while no work is running.
                IsActionRunning = false;
                var buttons = CreateButtonsActionForIntervention (interventionThumbnailViewModel, invoice, interventionReport);
                var result = await UserMessageManager.Dialog.DisplayActionSheet (interventionThumbnailViewModel.CustomerName, AppResources.ActionNothing, null, buttons);
                switch (result.Convert ())
                {
                    // On success the busy flag stays set. Only a false result or an exception from
                    // StartAppointment clears it.
                    case ActionSheetEnum.StartIntervention:
                        IsActionRunning = true;

                        try
                        {
                            if (!await StartAppointment (interventionThumbnailViewModel.Intervention))
                            {
                                IsActionRunning = false;
                            }
                        }
                        catch
                        {
                            IsActionRunning = false;
                        }

                        break;
                    // The appointment-added handler is registered first and the calendar opened
                    // second, so the handler is already listening when the user saves a new slot.
                    // A Left argument carries the new appointment, which replaces the current one
                    // before returning home. A Right argument only reports the failure. Both
                    // failure paths also tell ActionInProgressMessagingService that nothing is
                    // running. The catch covers only the binding and the navigation, not the
                    // handler's later work.
                    case ActionSheetEnum.PostponeIntervention:
                        try
                        {
                            AppointmentMessagingService.BindAppointmentAdded (async (_, arg) =>
                            {
                                if (arg.IsLeft)
                                {
                                    IsActionRunning = true;

                                    if (await ReplaceAppointment (interventionThumbnailViewModel.Intervention, arg.L))
                                    {
                                        await NavigationManager.ShowHome (true);
                                    }
                                    else
                                    {
                                        IsActionRunning = false;
                                        ActionInProgressMessagingService.OnAction (this, false);
                                    }
                                }
                                else
                                {
                                    await UserMessageManager.Dialog.DisplayAlert (AppResources.NewAppointment, AppResources.NewAppointmentFailed, AppResources.Ok);
                                    ActionInProgressMessagingService.OnAction (this, false);
                                }
                            });

                            await NavigationManager.ShowCalendarForIntervention (interventionThumbnailViewModel.Intervention, interventionThumbnailViewModel.Intervention.CurrentAppointment);
                        }
                        catch
                        {
                            IsActionRunning = false;
                        }

                        break;
                    case ActionSheetEnum.CreateInvoice:
                        IsActionRunning = true;
                        try
                        {
                            // When a report already exists, the user must confirm creating an
                            // invoice alongside it. Declining creates nothing. Without a report,
                            // the invoice is created directly. In both paths the editor opens only
                            // if Create returns Right.
                            if (interventionReport.IsRight)
                            {
                                if (await UserMessageManager.Dialog.DisplayAlert (AppResources.Invoice, AppResources.ConfirmCreateInvoiceWithExistingReport, AppResources.Yes, AppResources.No))
                                {
                                    var resultCreate = await InvoiceService.Create (interventionThumbnailViewModel.Intervention, ConnectedUser).RunOnThread ();
                                    if (resultCreate.IsRight)
                                    {
                                        await NavigationManager.ShowEditInvoice (resultCreate.R, ViewSourceEnum.Other);
                                    }
                                }
                            }
                            else
                            {
                                var resultCreate = await InvoiceService.Create (interventionThumbnailViewModel.Intervention, ConnectedUser).RunOnThread ();
                                if (resultCreate.IsRight)
                                {
                                    await NavigationManager.ShowEditInvoice (resultCreate.R, ViewSourceEnum.Other);
                                }
                            }
                        }
                        finally
                        {
                            IsActionRunning = false;
                        }

                        break;
                    case ActionSheetEnum.EditInvoice:
                        IsActionRunning = true;
                        try
                        {
                            await EditInvoice (invoice);
                        }
                        finally
                        {
                            IsActionRunning = false;
                        }

                        break;
                    case ActionSheetEnum.DisplayInvoice:
                        IsActionRunning = true;
                        try
                        {
                            if (invoice.IsRight)
                            {
                                // An invoice whose request is still waiting in the network cache
                                // cannot be shown as a PDF yet. The user gets an alert instead of
                                // navigation.
                                if (await IsInvoiceRequestExistInCache (invoice.R))
                                {
                                    await UserMessageManager.Dialog.DisplayAlert (AppResources.Invoice, AppResources.DisplayInvoiceNotAvailable, AppResources.Ok);
                                }
                                else
                                {
                                    await NavigationManager.ShowInvoicePdf (invoice.R.Id);
                                }
                            }
                            else
                            {
                                await UserMessageManager.Dialog.DisplayAlert (AppResources.Invoice, AppResources.UnableDisplayPdfInvoice, AppResources.Ok);
                            }
                        }
                        finally
                        {
                            IsActionRunning = false;
                        }

                        break;
                    case ActionSheetEnum.CreateInterventionReport:
                        IsActionRunning = true;
                        try
                        {
                            // The editor opens only on a Right result. A failed creation closes
                            // silently once the finally clears the flag.
                            var result2 = await InterventionReportService.Create (interventionThumbnailViewModel.Intervention, ConnectedUser).RunOnThread ();
                            if (result2.IsRight)
                            {
                                await NavigationManager.ShowEditInterventionReport (result2.R, ViewSourceEnum.Other);
                            }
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
                            await EditInterventionReport (interventionReport);
                        }
                        finally
                        {
                            IsActionRunning = false;
                        }
                        break;
                    case ActionSheetEnum.DisplayInterventionReport:
                        IsActionRunning = true;
                        try
                        {
                            if (interventionReport.IsRight)
                            {
                                // A report still pending in the cache is not displayed. An alert
                                // is shown instead.
                                if (await IsInterventionReportExistInCache (interventionReport.R))
                                {
                                    await UserMessageManager.Dialog.DisplayAlert (AppResources.InterventionReport, AppResources.DisplayInterventionReportNotAvailable, AppResources.Ok);
                                }
                                else
                                {
                                    await NavigationManager.ShowInterventionReportPdf (interventionReport.R.Id);
                                }
                            }
                            else
                            {
                                await UserMessageManager.Dialog.DisplayAlert (AppResources.Invoice, AppResources.UnableDisplayPdfInvoice, AppResources.Ok);
                            }
                        }
                        finally
                        {
                            IsActionRunning = false;
                        }
                        break;
					// Opening the customer card does not touch the busy flag.
					case ActionSheetEnum.CustomerCard:
						await NavigationManager.ShowCustomer (interventionThumbnailViewModel.CustomerId);
                        break;
                    // The three direct cancel cases appear only when
                    // CreateButtonsActionForCancellation produced exactly one option. In that case
                    // the option is placed straight on the main sheet.
                    case ActionSheetEnum.CancelIntervention:
                        await InternalCancelIntervention (interventionThumbnailViewModel.Intervention);
                        break;
                    case ActionSheetEnum.CancelAppointment:
                        await InternalCancelAppointment (interventionThumbnailViewModel.Intervention);
                        break;
                    case ActionSheetEnum.CancelAppointments:
                        await CancelAppointments(interventionThumbnailViewModel.Intervention);
                        break;
                    // With more than one cancellation option the main sheet shows a single Cancel
                    // entry. This opens a second sheet built from the same cancellation buttons,
                    // and the choice there runs the matching cancel helper.
                    case ActionSheetEnum.Cancel:
                        {
                            buttons = CreateButtonsActionForCancellation(interventionThumbnailViewModel);
                            result = await UserMessageManager.Dialog.DisplayActionSheet(AppResources.ActionCancel, AppResources.ActionNothing, null, buttons);
                            switch (result.Convert())
                            {
                                case ActionSheetEnum.CancelIntervention:
                                    await InternalCancelIntervention(interventionThumbnailViewModel.Intervention);
                                    break;
                                case ActionSheetEnum.CancelAppointment:
                                    await InternalCancelAppointment(interventionThumbnailViewModel.Intervention);
                                    break;
                                case ActionSheetEnum.CancelAppointments:
                                    await CancelAppointments(interventionThumbnailViewModel.Intervention);
                                    break;
                                case ActionSheetEnum.Cancel:
                                case ActionSheetEnum.Delete:
                                default:
                                    break;
                            }
                        }
                        break;

                    case ActionSheetEnum.Nothing:
                    case ActionSheetEnum.None:
                    case ActionSheetEnum.Delete:
                        break;
                    // Any label that maps to no handled enum value is shown as its own alert
                    // title, together with a not-implemented message.
                    default:
                        await UserMessageManager.Dialog.DisplayAlert (result, AppResources.FeatureNotYetImplemented, AppResources.Ok);
                        break;
                }
            }
        }

        /// <summary>
        /// Shows the event action sheet. Commenting opens a popup without the busy flag. Ending and
        /// cancelling run under the busy flag and alert on a false result.
        /// </summary>
        private async Task DisplayActionForEvent (EventThumbnailViewModel eventThumbnailViewModel)
        {
            var buttons = CreateButtonsActionForEvent (eventThumbnailViewModel.Event);
            var result = await UserMessageManager.Dialog.DisplayActionSheet (eventThumbnailViewModel.EventName, AppResources.ActionNothing, null, buttons);
            switch (result.Convert ())
            {
                case ActionSheetEnum.CommentEvent:
                    NavigationManager.ShowEventCommentPopup (ConnectedUser, eventThumbnailViewModel.Event);
                    break;
                case ActionSheetEnum.EndEvent:
                    IsActionRunning = true;
                    try
                    {
                        // A same-day event is ended without asking. A multi-day event is also
                        // ended directly when the displayed day is its end day. On any other day
                        // the user must confirm. Example: an event from the 3rd to the 5th, viewed
                        // on the 4th, asks for confirmation.
                        if (eventThumbnailViewModel.Event.StartDateTime.IsSameDay(eventThumbnailViewModel.Event.EndDateTime))
                        {
                            if (!await BecomesEnded(eventThumbnailViewModel.Event))
                            {
                                await UserMessageManager.Dialog.DisplayAlert(AppResources.ActionEndEvent, AppResources.UpdateEventFailed, AppResources.Ok);
                            }
                        }
                        else
                        {
                            if (Date.Date == eventThumbnailViewModel.Event.EndDateTime.Date)
                            {
                                if (!await BecomesEnded(eventThumbnailViewModel.Event))
                                {
                                    await UserMessageManager.Dialog.DisplayAlert(AppResources.ActionEndEvent, AppResources.UpdateEventFailed, AppResources.Ok);
                                }
                            }
                            else
                            {
                                if (await UserMessageManager.Dialog.DisplayAlert (AppResources.ActionEndEvent, AppResources.ConfirmEndEvent, AppResources.Yes, AppResources.No))
                                {
                                    if (!await BecomesEnded (eventThumbnailViewModel.Event))
                                    {
                                        await UserMessageManager.Dialog.DisplayAlert (AppResources.ActionEndEvent, AppResources.UpdateEventFailed, AppResources.Ok);
                                    }
                                }
                            }
                        }
                    }
                    finally
                    {
                        IsActionRunning = false;
                    }

                    break;
                case ActionSheetEnum.CancelEvent:
                    // Cancelling always asks first. Declining leaves the busy flag untouched.
                    if (await UserMessageManager.Dialog.DisplayAlert (AppResources.CancelEvent, AppResources.ConfirmCancelEvent, AppResources.Yes, AppResources.No))
                    {
                        IsActionRunning = true;

                        try
                        {
                            if (!await BecomesCancelled (eventThumbnailViewModel.Event))
                            {
                                await UserMessageManager.Dialog.DisplayAlert(AppResources.ActionCancelEvent, AppResources.UpdateEventFailed, AppResources.Ok);
                            }
                        }
                        finally
                        {
                            IsActionRunning = false;
                        }
                    }

                    break;

                case ActionSheetEnum.Cancel:
                case ActionSheetEnum.Delete:
                case ActionSheetEnum.Nothing:
                case ActionSheetEnum.None:
                    break;

                default:
                    await UserMessageManager.Dialog.DisplayAlert (result, AppResources.FeatureNotYetImplemented, AppResources.Ok);
                    break;
            }
        }

        /// <summary>
        /// Runs after each load of the day's to-do tasks. It stores the list and the date on
        /// NewTodoTasksNotifier and clears its IsNewTodoTasks flag. It then broadcasts how many
        /// entries are still marked IsNew. Example: 4 tasks, one of them new, broadcasts 1.
        /// </summary>
        private void UpdateNewTodoTasks(IList<IScheduledTaskNewed> newTodoTasks, DateTime currentDate)
        {
            NewTodoTasksNotifier.CurrentTodoTasks = newTodoTasks;
            NewTodoTasksNotifier.CurrentDate      = currentDate;
            NewTodoTasksNotifier.IsNewTodoTasks   = false;
            _applicationMessagingService.OnNotifyNewTodoTasks (this, newTodoTasks.Count (x => x.IsNew));
        }

        /// <summary>
        /// Maintenance interventions linked to a contract get three prompts: confirmation, then
        /// whether to extend the contract deadline, then whether to disable its relaunch. The last
        /// two answers are passed on whatever they are. Other interventions get only the
        /// confirmation. In both paths a successful cancellation leaves the busy flag set, and only
        /// failure or an exception clears it.
        /// </summary>
        private async Task InternalCancelIntervention(IIntervention intervention)
        {
            if (intervention.Type.IsMaintenanceType && intervention.MaintenanceContractId.HasValue)
            {
                if (await UserMessageManager.Dialog.DisplayAlert(AppResources.CancelIntervention, AppResources.ConfirmCancelIntervention, AppResources.Yes, AppResources.No))
                {
                    var extendDeadlineContract = await UserMessageManager.Dialog.DisplayAlert (AppResources.NextDeadline2of3, AppResources.ExtendDeadlineContractLinkedToIntervention, AppResources.Yes, AppResources.No);
                    var relaunchContract = await UserMessageManager.Dialog.DisplayAlert(AppResources.AutomaticRelaunch3of3, AppResources.DisableRelaunchContractLinkedToIntervention, AppResources.Yes, AppResources.No);

					IsActionRunning = true;
					try
					{
						if (!await CancelIntervention(intervention, extendDeadlineContract, relaunchContract))
						{
							IsActionRunning = false;
						}
					}
					catch
					{
						IsActionRunning = false;
					}
				}
			}
			else
			{
				if (await UserMessageManager.Dialog.DisplayAlert(AppResources.CancelIntervention, AppResources.ConfirmCancelIntervention, AppResources.Yes, AppResources.No))
				{
					IsActionRunning = true;
					try
					{
						if (!await CancelIntervention(intervention))
						{
							IsActionRunning = false;
						}
					}
					catch
					{
						IsActionRunning = false;
					}
				}
			}
		}

		/// <summary>
		/// Cancels the current appointment after confirmation. A true result leaves the busy flag
		/// set, while a false result or an exception clears it.
		/// </summary>
		private async Task InternalCancelAppointment(IIntervention intervention)
		{
			if (await UserMessageManager.Dialog.DisplayAlert(AppResources.CancelAppointment, AppResources.ConfirmCancelAppointment, AppResources.Yes, AppResources.No))
			{
				IsActionRunning = true;
				try
				{
					if (!await CancelAppointment(intervention))
					{
						IsActionRunning = false;
					}
				}
				catch
				{
					IsActionRunning = false;
				}
			}
		}

		/// <summary>
		/// Same confirm-then-run pattern, but all of the intervention's appointments are cancelled
		/// through CancelAllAppointments.
		/// </summary>
		private async Task CancelAppointments(IIntervention intervention)
		{
			if (await UserMessageManager.Dialog.DisplayAlert(AppResources.CancelAppointments, AppResources.ConfirmCancelAppointments, AppResources.Yes, AppResources.No))
			{
				IsActionRunning = true;
				try
				{
					if (!await CancelAllAppointments(intervention))
					{
						IsActionRunning = false;
					}
				}
				catch
				{
					IsActionRunning = false;
				}
			}
		}
		/// <summary>
		/// Builds the cancellation options. Cancelling the whole intervention is offered only when
		/// no appointment is still in progress. If planned appointments remain, the intervention
		/// right and the appointment right are both required. Cancel-appointment is always
		/// considered, and cancel-all is added only when more than one appointment is Planned.
		/// Example: single repairman, one planned appointment, CancelAppointmentsMobile only,
		/// yields just ActionCancelAppointment.
		/// </summary>
		private string[] CreateButtonsActionForCancellation(InterventionThumbnailViewModel interventionThumbnailViewModel)
		{
			var intervention  = interventionThumbnailViewModel.Intervention;
			var buttons = new List<string>();

			if (!intervention.IsRemainsInProgressAppointments)
			{
				if (intervention.IsRemainsPlannedAppointments)
				{
					if (intervention.IsMultiRepairmen)
					{
						// Multi-repairman interventions check the InMultiRepairmen rights, and
						// single-repairman ones check the plain mobile rights.
						buttons.AppendIf(AuthorizedActions.AllOf(UserAuthorizedActionEnum.CancelInterventionsInMultiRepairmenMobile, UserAuthorizedActionEnum.CancelAppointmentsInMultiRepairmenMobile),AppResources.ActionCancelIntervention);
					}
					else
					{
						buttons.AppendIf(AuthorizedActions.AllOf(UserAuthorizedActionEnum.CancelInterventionsMobile, UserAuthorizedActionEnum.CancelAppointmentsMobile), AppResources.ActionCancelIntervention);
					}
				}
				else 
				{
					if (intervention.IsMultiRepairmen)
					{
						buttons.AppendIf(AuthorizedActions.Contains(UserAuthorizedActionEnum.CancelInterventionsInMultiRepairmenMobile), AppResources.ActionCancelIntervention);
					}
					else
					{
						buttons.AppendIf(AuthorizedActions.Contains(UserAuthorizedActionEnum.CancelInterventionsMobile), AppResources.ActionCancelIntervention);
					}
				}
			}
			// The appointment options do not depend on in-progress appointments. Only the
			// repairman mode and the count of Planned appointments matter.
			if (intervention.IsMultiRepairmen)
			{
				if (intervention.Appointments.Count(x => x.Status == AppointmentStatusEnum.Planned) > 1)
				{
					buttons.AppendIf(AuthorizedActions.Contains(UserAuthorizedActionEnum.CancelAppointmentsInMultiRepairmenMobile), AppResources.ActionCancelAppointment, AppResources.ActionCancelAppointments);
				}
				else
				{
					buttons.AppendIf(AuthorizedActions.Contains(UserAuthorizedActionEnum.CancelAppointmentsInMultiRepairmenMobile), AppResources.ActionCancelAppointment);
				}
			}
			else
			{
				if (intervention.Appointments.Count(x => x.Status == AppointmentStatusEnum.Planned) > 1)
				{
					buttons.AppendIf(AuthorizedActions.Contains(UserAuthorizedActionEnum.CancelAppointmentsMobile), AppResources.ActionCancelAppointment, AppResources.ActionCancelAppointments);
				}
				else
				{
					buttons.AppendIf(AuthorizedActions.Contains(UserAuthorizedActionEnum.CancelAppointmentsMobile), AppResources.ActionCancelAppointment);
				}
			}

			return buttons.ToArray();
		}

        /// <summary>
        /// Assembles the main intervention sheet. Start and update-appointment are added when the
        /// configuration is not read-only. Report and invoice entries are added next when their
        /// builders return true, and the customer card is always present. Cancellation comes last:
        /// one option is inlined, several collapse into one Cancel entry, and none adds nothing.
        /// </summary>
        private string[] CreateButtonsActionForIntervention(InterventionThumbnailViewModel interventionThumbnailViewModel, IRight<IInvoice> invoice, IRight<InstallationReport> interventionReport)
        {
            var intervention = interventionThumbnailViewModel.Intervention;
            // The cancellation options are computed up front only to count them. Their length
            // decides between inlining and the Cancel submenu.
            var actions = CreateButtonsActionForCancellation(interventionThumbnailViewModel);
            var buttons = new List<string>();
            if (!Configuration.IsReadonly)
            {
                buttons
                    .AppendIf(AuthorizedActions.Contains(UserAuthorizedActionEnum.StartInterventionsMobile), AppResources.ActionStartTheAppointment)
                    .AppendIf(AuthorizedActions.AllOf(UserAuthorizedActionEnum.ScheduleInterventionsMobile, UserAuthorizedActionEnum.CancelAppointmentsMobile), AppResources.ActionUpdateAppointment);
            }

            if (BuildInterventionReportActions(interventionReport, intervention.Status, out var actionInterventionReport))
            {
                buttons.AddRange(actionInterventionReport);
            }

            // The invoice builder also receives the report, so invoice entries can depend on
            // whether a report exists.
            if (BuildInvoiceActions(invoice, interventionReport, intervention.Status, out var actionInvoices))
            {
                buttons.AddRange(actionInvoices);
            }
            
            buttons.Add(AppResources.ActionCustomerCard);

            if (!Configuration.IsReadonly)
            {
				if (actions.Length == 1)
				{
					buttons.AddRange(actions);
				}
                else if (actions.Length > 1)
                {
                    buttons.Add(AppResources.ActionCancel);
                }
            }
            return buttons.ToArray();
        }

		/// <summary>
		/// Commenting is always offered. End and cancel are offered only when the configuration is
		/// not read-only and the right matches the event type: ManageRecurringEvents for events
		/// with a RecurrenceId, and ManageEvents for events without one.
		/// </summary>
		private string[] CreateButtonsActionForEvent(IEvent @event)
        {
            var buttons = new List<string>
            {
                AppResources.ActionCommentEvent
            };
            if (!Configuration.IsReadonly)
            {
                if (@event.RecurrenceId.HasValue && AuthorizedActions.Contains (UserAuthorizedActionEnum.ManageRecurringEvents))
                {
                    buttons.Append(AppResources.ActionEndEvent, AppResources.ActionCancelEvent);
                }
                else if (!@event.RecurrenceId.HasValue && AuthorizedActions.Contains (UserAuthorizedActionEnum.ManageEvents))
                {
                    buttons.Append(AppResources.ActionEndEvent, AppResources.ActionCancelEvent);
                }
            }
            return buttons.ToArray();
        }

        /// <summary>
        /// The three permission flags are passed along, so the create screen can offer only the
        /// kinds of task the user may create.
        /// </summary>
        private Task OpenCreateScheduledTask ()
        {
            return ShowCreateScheduledTask (CanShowCustomers, CanCreateIntervention, CanCreateEvent);
        }

        private bool CanOpenCreateScheduledTask ()
        {
            // The && binds before the ||, so this reads (customers and interventions) or events.
            // Example: a user with only ManageEvents can still open the create screen.
            return CanShowCustomers && CanCreateIntervention || CanCreateEvent;
        }

        /// <summary>
        /// Messages can arrive from any thread, so the busy flag is set on the main thread where
        /// its bound UI is updated.
        /// </summary>
        private void OnActionInProgress (object sender, bool isRunning)
        {
            Device.BeginInvokeOnMainThread (() => IsActionRunning = isRunning);
        }
    }
}
