/*
 * Shows the planning list of finished scheduled tasks and the actions a user can take on each one.
 * The base class receives a fetch delegate bound to GetDoneScheduledTasks. LoadOnDemand calls
 * FuncGetTasks with an (offset, count) range to fetch further pages and merges them into the list
 * by start date. DisplayActionForTask dispatches a tapped thumbnail by its runtime type to the
 * intervention sheet or the event sheet. The intervention path first fetches the related invoice
 * and intervention report, where the user's authorized actions allow it, then builds the buttons
 * from them and maps the chosen label back to an action. IsActionRunning is shared by all these
 * paths and by the messaging callback bound in the constructor.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Velvivio.Model.Authentication;
using Velvivio.Model.Customer;
using Velvivio.Model.Document;
using Velvivio.Model.Event;
using Velvivio.Model.Invoice;
using Velvivio.Model.Intervention;
using Velvivio.Model.Intervention.Status;
using Velvivio.Model.InterventionReport;
using Velvivio.Model.ScheduledTask;
using Velvivio.Model.User.AuthorizedAction;
using Velvivio.Resource;
using Velvivio.Service.Appointment;
using Velvivio.Service.Cache;
using Velvivio.Service.Cache.Network;
using Velvivio.Service.Event;
using Velvivio.Service.Intervention;
using Velvivio.Service.Messaging.Cache;
using Velvivio.Service.Messaging.Event;
using Velvivio.Service.ScheduledTask;
using Velvivio.Service.Authentication;
using Velvivio.Service.Call;
using Velvivio.Service.Intervention.Attachment;
using Velvivio.Service.Intervention.CustomField;
using Velvivio.Service.Intervention.Equipment;
using Velvivio.Service.Invoice;
using Velvivio.Service.InterventionReport;
using Velvivio.Service.User;
using Velvivio.Toolkit;
using Velvivio.Toolkit.ActionSheet;
using Velvivio.Toolkit.Command;
using Velvivio.Toolkit.Extensions;
using Velvivio.Toolkit.Messaging.Application;
using Velvivio.Toolkit.UserMessage;
using Velvivio.Toolkit.ViewModel;
using Velvivio.ViewModel.Event;
using Velvivio.ViewModel.Intervention;
using Velvivio.ViewModel.Messaging.ActionInProgress;
using Velvivio.ViewModel.Messaging.Appointment;
using Velvivio.ViewModel.Messaging.Customer;
using Velvivio.ViewModel.Messaging.Invoice;
using Velvivio.ViewModel.Navigation;
using Velvivio.ViewModel.ScheduledTask;
using Xamarin.Forms;
using Device = Xamarin.Forms.Device;

namespace Velvivio.ViewModel.Planning
{
    /// <summary>
    /// Planning list of finished tasks, paged five at a time, with per-task action sheets.
    /// </summary>
    public class PlanningDoneViewModel : PlanningForStatusViewModelBase, IPlanningDoneViewModel
    {
        /// <summary>
        /// Shared static token, so all instances would register under the same subscriber identity.
        /// </summary>
        private static readonly object Subscriber = new object();
        /// <summary>
        /// Backing field for IsEndOfList; it is written only through the property, so every change
        /// also raises the notification and re-queries LoadOnDemandCommand.
        /// </summary>
        private bool _isEndOfList;

        /// <summary>
        /// The lambda adapts scheduledTaskService.GetDoneScheduledTasks to the (user, date, range)
        /// shape the base expects, and this is what makes the list show done tasks;
        /// scheduledTaskService itself is not kept in a field.
        /// </summary>
        public PlanningDoneViewModel(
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
                false,
                Subscriber,
                (user, date, range) => scheduledTaskService.GetDoneScheduledTasks(user, date, range),
                userService)
        {
            // The busy flag starts cleared so the view is interactive as soon as it is built.
            IsActionRunning = false;
            // The list starts marked as fully loaded, so load-on-demand is disabled until a
            // refresh reports more pages.
            IsEndOfList = true;

            // Bound with the shared Subscriber token, so busy-state messages sent for that token
            // reach OnActionInProgress, which applies them on the main thread.
            ActionInProgressMessagingService.BindAction(Subscriber, OnActionInProgress);
        }

        /// <summary>
        /// The property is sealed, so the call to its setter from this constructor cannot reach an
        /// override in a subclass whose constructor has not run yet.
        /// </summary>
        public sealed override bool IsEndOfList
        {
            get => _isEndOfList;
            set
            {
                // The value is assigned and notified even when it is unchanged, so every set
                // raises PropertyChanged.
                _isEndOfList = value;
                RaisePropertyChanged(nameof(IsEndOfList));
                // Paging is disabled once the end of list is reached, so the command must
                // re-evaluate.
                LoadOnDemandCommand?.ChangeCanExecute();
            }
        }

        /// <summary>
        /// Thumbnails of any other type match no case and nothing is shown; a null argument matches
        /// no type pattern either, so it is also ignored.
        /// </summary>
        public async Task DisplayActionForTask(ScheduledTaskThumbnailViewModel scheduledTaskThumbnailViewModel)
        {
            switch (scheduledTaskThumbnailViewModel)
            {
                case InterventionThumbnailViewModel interventionThumbnailViewModel:
                    await DisplayActionForIntervention(interventionThumbnailViewModel);
                    break;
                case EventThumbnailViewModel eventThumbnailViewModel:
                    await DisplayActionForEvent(eventThumbnailViewModel);
                    break;
            }
        }

        /// <summary>
        /// Offset of the next page to request; LoadOnDemand adds 5 to it before each fetch.
        /// </summary>
        protected override int InterventionCountStart { get; set; }

        /// <summary>
        /// async void: exceptions here are not observable by the caller; only the flag reset in
        /// finally is guaranteed.
        /// </summary>
        protected override async void LoadOnDemand()
        {
            try
            {
                // Set inside the try so the finally clears it on every exit path, including the
                // early return on a Left result.
                IsActionRunning = true;

                // The offset is advanced before fetching; with page size 5, the first call asks
                // for items starting at InterventionCountStart+5. On a failed fetch the offset
                // still moved, so that page is skipped by the next call.
                InterventionCountStart = InterventionCountStart + 5;
                // The range is passed as Either.Right of a (start, count) tuple, with the count
                // fixed at 5 to match the step above; the result is either an error string or the
                // end-of-list flag together with that page's tasks.
                IEither<string, (bool IsEndOfList, IList<IScheduledTask> Tasks)> tasks = await FuncGetTasks(ConnectedUser, Date, Either.Right(new Tuple<int, int>(InterventionCountStart, 5))).RunOnThread();
                
                // A Left result leaves the list and IsEndOfList unchanged.
                if (!tasks.IsRight)
                    return;

                // Taken from the fetch result, so the setter re-queries LoadOnDemandCommand and
                // paging stops once the last page has arrived.
                IsEndOfList = tasks.R.IsEndOfList;

                // The factory picks the thumbnail type for each task, and DisplayActionForTask
                // later switches on that type.
                List<ScheduledTaskThumbnailViewModel> newTasksViewModel = tasks.R.Tasks.Select(ScheduledTaskThumbnailViewModelFactory.CreateViewModel).ToList();

                // All new thumbnails are initialised in parallel before insertion, so none appears
                // half-loaded.
                await newTasksViewModel.Select(task => task.Initialize()).WhenAll();
                // New items are merged in start-date order instead of appended, because a page
                // need not follow the items already shown.
                ScheduledTasksList.AddSorted(newTasksViewModel, SortTaskByStartDateTime, true);
            }
            finally
            {
                IsActionRunning = false;
            }
        }

        /// <summary>
        /// Events offer only the comment action built by CreateButtonsActionForEvent, so this sheet
        /// has a single real choice besides cancel.
        /// </summary>
        private async Task DisplayActionForEvent(EventThumbnailViewModel eventThumbnailViewModel)
        {
            string[] actions = CreateButtonsActionForEvent();
            // The event name is the sheet title, ActionNothing is the cancel label, and null means
            // the sheet has no destructive button.
            string actionChoice = await UserMessageManager.Dialog.DisplayActionSheet(eventThumbnailViewModel.EventName, AppResources.ActionNothing, null, actions);

            // The chosen label is mapped back to an action by text, so button labels must match
            // what Convert recognises.
            switch (actionChoice.Convert())
            {
                case ActionSheetEnum.CommentEvent:
                {
                    NavigationManager.ShowEventCommentPopup(ConnectedUser, eventThumbnailViewModel.Event);
                    break;
                }
                // These actions are accepted and do nothing here.
                case ActionSheetEnum.SetEventDoneWithComment:
                case ActionSheetEnum.SetEventCancelWithComment:
                case ActionSheetEnum.Nothing:
                case ActionSheetEnum.None:
                    break;

                default:
                    // Any other recognised action ends up here, and the chosen label itself is
                    // used as the alert title.
                    await UserMessageManager.Dialog.DisplayAlert(actionChoice, AppResources.FeatureNotYetImplemented, AppResources.Ok);
                    break;
            }
        }

        /// <summary>
        /// The invoice and report fetched here are passed both to the button builder and to the
        /// chosen action. As a result, each action works on the same snapshot the buttons were
        /// built from.
        /// </summary>
        private async Task DisplayActionForIntervention(InterventionThumbnailViewModel interventionThumbnailViewModel)
        {
            // Without a known customer none of the actions can run, so the sheet is not shown.
            if (interventionThumbnailViewModel.IsCustomerUnknown)
            {
                // string.Format puts Environment.NewLine into the resource text, so the
                // placeholder in the message becomes a line break.
                await UserMessageManager.Dialog.DisplayAlert(AppResources.UnknownCustomer, string.Format(AppResources.UnableGetCustomerForIntervention, Environment.NewLine), AppResources.Ok);
                return;
            }

            // A blocked customer only triggers a prompt; answering Yes continues to the same sheet
            // an unblocked customer gets.
            if (interventionThumbnailViewModel.Intervention.Customer.IsBlocked)
            {
                bool continueWithBlockedCustomer = await UserMessageManager.Dialog.DisplayAlert(AppResources.BlockedCustomer, AppResources.DoYouWantContinueWithBlockedCustomer, AppResources.Yes, AppResources.No);
                
                if (!continueWithBlockedCustomer)
                    return;
            }

            // The flag marks the document lookups below as busy before any sheet exists.
            IsActionRunning = true;
            // Starts as Left; it stays Left when the user lacks view rights, which hides the
            // related buttons and makes view actions report that the document cannot be displayed.
            IRight<IInvoice> invoice = Either.Left<IInvoice>();
            
            if (AuthorizedActions.OneOf(UserAuthorizedActionEnum.ViewInvoices, UserAuthorizedActionEnum.ViewInvoices))
            {
                // The busy flag is not reset in a finally here, so an exception from either fetch
                // leaves IsActionRunning true.
                invoice = (await InvoiceService.GetByInterventionId(interventionThumbnailViewModel.InterventionId, true).RunOnThread()).ToR();
            }
            
            IRight<IInterventionReport> interventionReport = Either.Left<IInterventionReport>();
            
            if (AuthorizedActions.OneOf(UserAuthorizedActionEnum.ViewInterventionReports, UserAuthorizedActionEnum.ViewInterventionReports))
            {
                // This fetch starts only after the invoice fetch has completed, so the two lookups
                // run one after the other, not in parallel.
                interventionReport = (await InterventionReportService.GetByInterventionId(interventionThumbnailViewModel.InterventionId, true).RunOnThread()).ToR();
            }

            // Cleared before the sheet opens so the user can interact while choosing.
            IsActionRunning = false;

            // The buttons depend on the intervention status and on which documents were found.
            string[] actions = CreateButtonsActionForIntervention(interventionThumbnailViewModel, invoice, interventionReport);
            
            // An empty array comes only from the PartialPaymentTransfered status, because the
            // builder otherwise always adds the customer card button.
            if (actions.Length != 0)
            {
                string actionChoice = await UserMessageManager.Dialog.DisplayActionSheet(interventionThumbnailViewModel.CustomerName, AppResources.ActionNothing, null, actions);

                switch (actionChoice.Convert())
                {
                    case ActionSheetEnum.CreateInvoice:
                    {
                        IsActionRunning = true;
                        try
                        {
                            // A report that exists but is not yet validated needs confirmation
                            // before a separate invoice is created; otherwise creation proceeds
                            // directly.
                            if (interventionReport.IsRight && !interventionReport.R.IsValidated)
                            {
                                if (await UserMessageManager.Dialog.DisplayAlert(AppResources.Invoice, AppResources.ConfirmCreateInvoiceWithExistingReport, AppResources.Yes, AppResources.No))
                                {
                                    // If the user declines the confirmation, no invoice is created
                                    // and the flow ends here.
                                    IRight<Guid> invoiceId = await InvoiceService.Create(interventionThumbnailViewModel.Intervention, ConnectedUser).RunOnThread();
                                    // A Left id means creation did not succeed, and navigation is
                                    // then skipped without any message.
                                    if (invoiceId.IsRight)
                                        await NavigationManager.ShowEditInvoice(invoiceId.R, ViewSourceEnum.Other);
                                }
                            }
                            else
                            {
                                // This branch is also taken when no report was found or the user
                                // cannot view reports, since interventionReport is then Left.
                                IRight<Guid> invoiceId = await InvoiceService.Create(interventionThumbnailViewModel.Intervention, ConnectedUser).RunOnThread();
                                if (invoiceId.IsRight)
                                    await NavigationManager.ShowEditInvoice(invoiceId.R, ViewSourceEnum.Other);
                            }
                        }
                        finally
                        {
                            IsActionRunning = false;
                        }

                        break;
                    }
                    case ActionSheetEnum.CreateInvoiceWithInterventionReport:
                    {
                        // The confirmation is asked before the busy flag is set, so the flag is
                        // not raised while the dialog waits.
                        if (await UserMessageManager.Dialog.DisplayAlert(AppResources.TransferToInvoice, AppResources.DoYouWantTransferInterventionReport, AppResources.Yes, AppResources.No))
                        {
                            IsActionRunning = true;
                            try
                            {
                                // If the report is Left, confirming the transfer does nothing
                                // further.
                                if (interventionReport.IsRight)
                                {
                                    IRight<Guid> invoiceId = await InterventionReportService.TransferToInvoice(interventionReport.R, ConnectedUser).RunOnThread();
                                    if (invoiceId.IsRight)
                                    {
                                        // Returns to home first so the invoice editor is opened on
                                        // top of the home page rather than the planning stack.
                                        await NavigationManager.ShowHome(true);
                                        await NavigationManager.ShowEditInvoice(invoiceId.R, ViewSourceEnum.Other);
                                    }
                                }
                            }
                            finally
                            {
                                IsActionRunning = false;
                            }
                        }

                        break;
                    }
                    case ActionSheetEnum.EditInvoice:
                    {
                        IsActionRunning = true;
                        try
                        {
                            // The invoice is passed on as the Either fetched above, whether it is
                            // Left or Right.
                            await EditInvoice(invoice);
                        }
                        finally
                        {
                            IsActionRunning = false;
                        }

                        break;
                    }
                    case ActionSheetEnum.ViewInvoice:
                    {
                        IsActionRunning = true;
                        try
                        {
                            // invoice is Left when the user lacks view rights or the lookup
                            // returned Left, and the PDF error alert is shown in that case.
                            if (invoice.IsRight)
                            {
                                // A document with a pending request in the cache is not shown as
                                // PDF yet; the user is told it is unavailable.
                                if (await IsInvoiceRequestExistInCache(invoice.R))
                                    await UserMessageManager.Dialog.DisplayAlert(AppResources.Invoice, AppResources.DisplayInvoiceNotAvailable, AppResources.Ok);
                                else
                                    await NavigationManager.ShowInvoicePdf(invoice.R.Id);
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
                    }
                    case ActionSheetEnum.InterventionReport:
                    {
                        IsActionRunning = true;
                        try
                        {
                            // This creates a new report for the intervention; it does not open the
                            // one fetched above.
                            IRight<Guid> interventionReportId = await InterventionReportService.Create(interventionThumbnailViewModel.Intervention, ConnectedUser).RunOnThread();
                            if (interventionReportId.IsRight)
                                await NavigationManager.ShowEditInterventionReport(interventionReportId.R, ViewSourceEnum.Other);
                        }
                        finally
                        {
                            IsActionRunning = false;
                        }

                        break;
                    }
                    case ActionSheetEnum.EditInterventionReport:
                    {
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
                    }
                    case ActionSheetEnum.ViewInterventionReport:
                    {
                        IsActionRunning = true;
                        try
                        {
                            if (interventionReport.IsRight)
                            {
                                // Uses the same cache check as the invoice case, through the
                                // report's own lookup.
                                if (await IsInterventionReportExistInCache(interventionReport.R))
                                    await UserMessageManager.Dialog.DisplayAlert(AppResources.InterventionReport, AppResources.DisplayInterventionReportNotAvailable, AppResources.Ok);
                                else
                                    await NavigationManager.ShowInterventionReportPdf(interventionReport.R.Id);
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
                    }
                    case ActionSheetEnum.CustomerCard:
                    {
                        // Navigation starts immediately, without setting the busy flag.
                        await NavigationManager.ShowCustomer(interventionThumbnailViewModel.CustomerId);

                        break;
                    }
                    // These values are listed so that they do not fall through to the
                    // not-implemented alert.
                    case ActionSheetEnum.SetEventDoneWithComment:
                    case ActionSheetEnum.SetEventCancelWithComment:
                    case ActionSheetEnum.Nothing:
                    case ActionSheetEnum.None:
                        break;
                    default:
                        // Same fallback as the event sheet: the label becomes the alert title.
                        await UserMessageManager.Dialog.DisplayAlert(actionChoice, AppResources.FeatureNotYetImplemented, AppResources.Ok);
                        break;
                }
            }
            else
            {
                // Shown for an intervention whose status produced no buttons.
                await UserMessageManager.Dialog.DisplayAlert(AppResources.InterventionFinished, AppResources.NoActionAvailableForIntervention, AppResources.Ok);
            }
        }

        /// <summary>
        /// Each Build helper returns false when it has nothing to add, and its out list is then
        /// ignored.
        /// </summary>
        private string[] CreateButtonsActionForIntervention(InterventionThumbnailViewModel interventionThumbnailViewModel, IRight<IInvoice> invoice, IRight<IInterventionReport> interventionReport)
        {
            InterventionStatusEnum status = interventionThumbnailViewModel.Intervention.Status;
            
            // Interventions with a partially transferred payment offer no actions, which leads to
            // the "no action available" alert.
            if (status == InterventionStatusEnum.PartialPaymentTransfered)
                return Array.Empty<string>();

            List<string> actions = new List<string>();

            // Report actions come before invoice actions, and the customer card is always last, so
            // the sheet order is fixed.
            if (BuildInterventionReportActions(interventionReport, status, out IList<string> interventionReportActions))
            {
                actions.AddRange(interventionReportActions);
            }

            // Invoice actions also receive the report, so what they offer can depend on whether a
            // report was found.
            if (BuildInvoiceActions(invoice, interventionReport, status, out IList<string> invoiceActions))
            {
                actions.AddRange(invoiceActions);
            }
            
            actions.Add(AppResources.ActionCustomerCard);

            return actions.ToArray();
        }

        /// <summary>
        /// Static, because every event gets the same single button; its label has to convert to
        /// CommentEvent for DisplayActionForEvent to act on it.
        /// </summary>
        private static string[] CreateButtonsActionForEvent()
        {
            return new[]
            {
                AppResources.ActionCommentEvent
            };
        }
        
        /// <summary>
        /// Status updates may arrive from any thread, so the bound flag is set on the main thread.
        /// </summary>
        private void OnActionInProgress(object sender, bool arg)
        {
            // BeginInvokeOnMainThread queues the assignment and returns at once, so the flag
            // changes only after this handler has returned.
            Device.BeginInvokeOnMainThread(() =>
            {
                IsActionRunning = arg;
            });
        }
    }
}
