/*
 * Drives one intervention tile in a schedule list: the tile's text, icons and colours, plus the
 * commands to call the customer, open the route, show details and run a context-dependent left
 * action. Most display values are computed on read from the injected intervention, and UpdateUi
 * re-notifies them after that object changes. Initialize is meant to run once after construction;
 * it fetches the assigned repairman, the connected user and the detail records off-thread, then
 * assigns the bound properties inside main-thread callbacks. The left action is a swappable icon,
 * label, colour and delegate. It is set by the constructor, by Initialize and by the
 * payment-notification handler, and the last call wins.
 */
using Velvivio.Model.Appointment;
using Velvivio.Model.Appointment.Status;
using Velvivio.Model.Intervention.Attachment;
using Velvivio.Model.Intervention.CustomField;
using Velvivio.Model.Intervention.Equipment;
using Velvivio.Model.Intervention.Priority;
using Velvivio.Model.Invoice;
using Velvivio.Model.Invoice.PaymentMethod;
using Velvivio.Model.Invoice.Status;
using Velvivio.Model.InterventionReport;
using Velvivio.Model.InterventionReport;
using Velvivio.Model.Phone;
using Velvivio.Model.Settings.CurrencyType;
using Velvivio.Model.User;
using Velvivio.Model.User.AuthorizedAction;
using Velvivio.Resource;
using Velvivio.Service;
using Velvivio.Service.Call;
using Velvivio.Service.Intervention.Attachment;
using Velvivio.Service.Intervention.CustomField;
using Velvivio.Service.Intervention.Equipment;
using Velvivio.Service.Invoice;
using Velvivio.Service.InterventionReport;
using Velvivio.Service.Map;
using Velvivio.Service.User;
using Velvivio.Toolkit;
using Velvivio.Toolkit.ActionSheet;
using Velvivio.Toolkit.Command;
using Velvivio.Toolkit.Extensions;
using Velvivio.Toolkit.UserMessage;
using Velvivio.ViewModel.Invoice;
using Velvivio.ViewModel.Messaging.ActionInProgress;
using Velvivio.ViewModel.Messaging.Invoice;
using Velvivio.ViewModel.Navigation;
using Velvivio.ViewModel.ScheduledTask;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Xamarin.Forms;

namespace Velvivio.ViewModel.Intervention
{
    public class InterventionThumbnailViewModel : ScheduledTaskThumbnailViewModel
    {
        /// <summary>
        /// Services are only stored here and are used later by the command handlers and by
        /// Initialize.
        /// </summary>
        private readonly INavigationMapService _navigationMapService;
        private readonly ICallService _callService;
        private readonly IUserService _userService;
        private readonly IInvoiceService _invoiceService;
        private readonly IInterventionReportService _interventionReportService;
        private readonly INavigationManager _navigationManager;
        private readonly IUserMessageManager _userMessageManager;
        private readonly IActionInProgressMessagingService _actionInProgressMessagingService;
        private readonly IInterventionEquipmentService _equipmentService;
        private readonly IInterventionAttachmentService _attachmentService;
        private readonly IInterventionCustomFieldService _customFieldService;

        private string _interventionRepairman;
        private Color _repairmanColor;
        private bool _isMultiRepairmen;
        private string _leftActionIcon;
        private string _leftActionLabel;
        private string _leftActionColor;
        private Color _detailsIconColor;
        private Color _detailsTextColor;
        /// <summary>
        /// Stays null until Initialize gets a successful result from the user service; permission
        /// checks throughout treat null as having no rights.
        /// </summary>
        private IUser _connectedUser;
        private bool _isVisible;
        private bool _isInitializing;
        /// <summary>
        /// The delegate that LeftActionCommand runs, replaced together with the left-action icon,
        /// label and colour by UpdateLeftAction.
        /// </summary>
        private Func<Task> _leftAction;

        /// <summary>
        /// invoicePaymentMessagingService is not stored; it is only used once here to subscribe the
        /// payment handler.
        /// </summary>
        public InterventionThumbnailViewModel(INavigationMapService navigationMapService, ICallService callService, IUserService userService, IUserMessageManager userMessageManager, IInvoiceService invoiceService, IInterventionReportService interventionReportService, INavigationManager navigationManager, IActionInProgressMessagingService actionInProgressMessagingService, IInvoicePaymentMessagingService invoicePaymentMessagingService, IInterventionEquipmentService equipmentService, IInterventionAttachmentService attachmentService, IInterventionCustomFieldService customFieldService, Model.Intervention.IIntervention intervention)
        {
            _navigationMapService = navigationMapService;
            _callService = callService;
            _userMessageManager = userMessageManager;
            _invoiceService = invoiceService;
            _interventionReportService = interventionReportService;
            _navigationManager = navigationManager;
            _userService = userService;
            _actionInProgressMessagingService = actionInProgressMessagingService;
            _equipmentService = equipmentService;
            _attachmentService = attachmentService;
            _customFieldService = customFieldService;

            Intervention = intervention;
            LaunchCallDialogCommand = new AsyncCommand(LaunchCallDialog);
            ShowDescriptionCommand = new Command(() => _navigationManager.ShowInterventionDetailPopup(Intervention));
            // The command only forwards to LeftAction, so swapping _leftAction later changes what
            // it does without rebinding the view.
            LeftActionCommand = new AsyncCommand(LeftAction);
            // Raised before any data is fetched; the finally block of Initialize clears it, so
            // views can show a placeholder until then.
            IsInitializing = true;
            // Sets a route action as the default so the command has a target before Initialize
            // picks the real one.
            UpdateLeftAction("fa-location-arrow", AppResources.RoadRoute, "#616770", () => LaunchNavigationMap());
            // When a payment notification carries this intervention's Id, the intervention is
            // marked Paid and the left action switches to showing the payment method;
            // notifications for other Ids are ignored.
            invoicePaymentMessagingService.BindSetPayment((_, args) =>
                {
                    if (Intervention.Id == args)
                    {
                        Intervention.UpdateStatus(Model.Intervention.Status.InterventionStatusEnum.Paid);
                        UpdateLeftAction("fa-check", AppResources.InterventionPaid, "#4CAF50", () => ShowPaymentMethod());
                    }
                }
            );
        }

        /// <summary>
        /// Runs three steps in order: repairman display, connected user and visibility, then
        /// details colours and the left action. Each step awaits its data off-thread and queues
        /// property changes with Device.BeginInvokeOnMainThread. There is no catch, so an exception
        /// from a service reaches the caller, but the finally block still clears IsInitializing.
        /// </summary>
        public override async Task Initialize()
        {
            try
            {
                IUser repairman = await GetInterventionRepairman();
                Device.BeginInvokeOnMainThread(() =>
                {
                    InterventionRepairman = repairman?.Trigram;
                    // An unassigned appointment leaves the trigram null and uses a fixed fallback
                    // colour instead of a user colour.
                    RepairmanColor = repairman == null ? Color.FromHex("#CBCBCB") : repairman.Color;
                    IsMultiRepairmen = Intervention.IsMultiRepairmen;
                });
                // A Left result (the string side) leaves ConnectedUser null, which later hides the
                // payment-related left actions and visibility from rights.
                IEither<string, IUser> connectedUser = await _userService.GetConnectedUser().RunOnThread();
                if (connectedUser.IsRight)
                {
                    Device.BeginInvokeOnMainThread(() =>
                    {
                        ConnectedUser = connectedUser.R;
                        // This reads InterventionRepairman and IsMultiRepairmen, which the earlier
                        // queued callback assigns. For example, a non-admin sees the tile when no
                        // repairman is assigned or several are, and does not see it when a single
                        // repairman is assigned.
                        IsVisible = connectedUser.R.IsAdministrator || string.IsNullOrEmpty(InterventionRepairman) || IsMultiRepairmen;
                    });
                }

                // Awaited before the left action is chosen, so the details colours are queued
                // first.
                await UpdateDetailsAction();
                Device.BeginInvokeOnMainThread(() =>
                {
                    // Processed wins over everything else and gets an action that does nothing.
                    if (Intervention.Status == Model.Intervention.Status.InterventionStatusEnum.Processed)
                        UpdateLeftAction("fa-check", AppResources.InterventionProcessed, "#811453", () => Task.CompletedTask);
                    else
                    {
                        // Once the current appointment has ended, the label reflects the
                        // intervention status and the action does nothing; otherwise the icon
                        // reflects where the route starts and the action opens navigation.
                        if (Intervention.CurrentAppointment.Status == AppointmentStatusEnum.Ended)
                        {
                            switch (Intervention.Status)
                            {
                                case Model.Intervention.Status.InterventionStatusEnum.Paid:
                                case Model.Intervention.Status.InterventionStatusEnum.WaitingForPayment:
                                case Model.Intervention.Status.InterventionStatusEnum.Processed:
                                    UpdateLeftAction("fa-stop", AppResources.Ended, "#616770", () => Task.CompletedTask);
                                    break;
                                case Model.Intervention.Status.InterventionStatusEnum.Cancelled:
                                    UpdateLeftAction("fa-times", AppResources.Cancelled, "#616770", () => Task.CompletedTask);
                                    break;
                                default:
                                    UpdateLeftAction("fa-play", AppResources.OnGoing, "#616770", () => Task.CompletedTask);
                                    break;
                            }
                        }
                        else
                        {
                            switch (Intervention.CurrentAppointment.StartingPoint)
                            {
                                case Model.Appointment.StartingPoint.AppointmentStartingPointEnum.FromCompany:
                                    UpdateLeftAction("fa-building", AppResources.RoadRoute, "#616770", () => LaunchNavigationMap());
                                    break;
                                case Model.Appointment.StartingPoint.AppointmentStartingPointEnum.FromHome:
                                    UpdateLeftAction("fa-home", AppResources.RoadRoute, "#616770", () => LaunchNavigationMap());
                                    break;
                                case Model.Appointment.StartingPoint.AppointmentStartingPointEnum.FromPreviousClient:
                                    UpdateLeftAction("fa-user", AppResources.RoadRoute, "#616770", () => LaunchNavigationMap());
                                    break;
                                default:
                                    UpdateLeftAction("fa-location-arrow", AppResources.RoadRoute, "#616770", () => LaunchNavigationMap());
                                    break;
                            }
                        }

                        // Runs after the branches above and overrides them. For example, a
                        // WaitingForPayment intervention whose appointment has ended first gets
                        // the Ended label, then a currency icon that opens NavigateToInvoice,
                        // provided ConnectedUser holds either right. Without a connected user, the
                        // earlier choice stays.
                        if (ConnectedUser is not null && ConnectedUser.AuthorizedActions.OneOf(UserAuthorizedActionEnum.ManageInterventionReports, UserAuthorizedActionEnum.ViewInvoices))
                        {
                            switch (Intervention.Status)
                            {
                                case Model.Intervention.Status.InterventionStatusEnum.WaitingForPayment:
                                    // The icon comes from the currency configured in the shared
                                    // service context.
                                    UpdateLeftAction(Service.Context.Instance.CurrencyType.ToIcon(), AppResources.InterventionWaitingForPayment, "#F44336", () => NavigateToInvoice());
                                    break;
                                case Model.Intervention.Status.InterventionStatusEnum.Paid:
                                    UpdateLeftAction("fa-check", AppResources.InterventionPaid, "#4CAF50", () => ShowPaymentMethod());
                                    break;
                            }
                        }
                    }
                });
            }
            finally
            {
                Device.BeginInvokeOnMainThread(() =>
                {
                    // The check skips a redundant change notification when the flag is already
                    // false.
                    if (IsInitializing)
                        IsInitializing = false;
                });
            }
        }

        public IAsyncCommand LeftActionCommand { get; }
        public IAsyncCommand LaunchCallDialogCommand { get; }
        public System.Windows.Input.ICommand ShowDescriptionCommand { get; }

        public Model.Intervention.IIntervention Intervention { get; }

        public Guid InterventionId => Intervention.Id;
        /// <summary>
        /// Guid.Empty stands for "no customer", because Customer is null in that case.
        /// </summary>
        public Guid CustomerId => IsCustomerUnknown ? Guid.Empty : Intervention.Customer.Id;
        public string CustomerName => Intervention.CustomerName;

        /// <summary>
        /// The contact's address takes precedence over the customer's. With neither a contact nor a
        /// customer, the address counts as empty.
        /// </summary>
        public bool IsAddressEmpty => Intervention.Contact is not null ? Intervention.Contact.Address.Street.TryTrim().IsNullOrEmpty() : IsCustomerUnknown || Intervention.Customer.Address.Street.TryTrim().IsNullOrEmpty();

        /// <summary>
        /// Same precedence as IsAddressEmpty: contact first, then customer, and an empty string
        /// when both are missing.
        /// </summary>
        public string Address => Intervention.Contact is not null ? Intervention.Contact.Address.Street.TryTrim() : IsCustomerUnknown ? string.Empty : Intervention.Customer.Address.Street.TryTrim();
        public string City => Intervention.Contact is not null ? Intervention.Contact.Address.ToShortReadableAddress() : IsCustomerUnknown ? string.Empty : Intervention.Customer.Address.ToShortReadableAddress();

        public bool IsCustomerUnknown => Intervention.Customer is null;
        /// <summary>
        /// False only when the status is ToSchedule and the current appointment is empty, which is
        /// the one case treated as not yet scheduled.
        /// </summary>
        public bool IsNotToSchedule => Intervention.Status != Model.Intervention.Status.InterventionStatusEnum.ToSchedule || !Intervention.CurrentAppointment.IsEmpty;

        public bool HasPriority => Intervention.Priority != InterventionPriorityEnum.Normal;
        public string InterventionBorderColor => InterventionPriorityHelper.GetColor(Intervention.Priority).ToHex();

        public string TimeAppointment => Intervention.TimeAppointmentLabel;
        /// <summary>
        /// An unscheduled intervention with any priority other than Normal shows a flag before the
        /// appointment status is considered. For example, a ToSchedule intervention with an empty
        /// appointment and non-Normal priority gets "fa-flag", whatever the appointment status is.
        /// </summary>
        public string TimeIcon
        {
            get
            {
                if (Intervention.Priority != InterventionPriorityEnum.Normal && Intervention.Status == Model.Intervention.Status.InterventionStatusEnum.ToSchedule && Intervention.CurrentAppointment.IsEmpty)
                    return "fa-flag";

                switch (Intervention.CurrentAppointment.Status)
                {
                    case AppointmentStatusEnum.Planned:
                        // A planned appointment also keeps the flag when priority is not Normal.
                        return Intervention.Priority == InterventionPriorityEnum.Normal ? "fa-hourglass-start" : "fa-flag";
                    case AppointmentStatusEnum.Driving:
                        return "fa-hourglass-half";
                    case AppointmentStatusEnum.OnBreak:
                        return "fa-pause-circle";
                    case AppointmentStatusEnum.Started:
                    case AppointmentStatusEnum.Ended:
                        return "fa-hourglass-end";
                    default:
                        return "fa-hourglass-start";
                }
            }
        }
        /// <summary>
        /// Mirrors the first rule of TimeIcon so a flag is drawn in the priority's colour. Planned
        /// appointments with non-Normal priority also use that colour, OnBreak has its own colour,
        /// and every other status uses the default literal.
        /// </summary>
        public string TimeColor
        {
            get
            {
                if (Intervention.Priority != InterventionPriorityEnum.Normal && Intervention.Status == Model.Intervention.Status.InterventionStatusEnum.ToSchedule && Intervention.CurrentAppointment.IsEmpty)
                    return Intervention.Priority.GetColor().ToHex();

                switch (Intervention.CurrentAppointment.Status)
                {
                    case AppointmentStatusEnum.Planned:
                        return Intervention.Priority == InterventionPriorityEnum.Normal ? "#CBCBCB" : Intervention.Priority.GetColor().ToHex();
                    case AppointmentStatusEnum.OnBreak:
                        return "#FFC107";
                    default:
                        return "#CBCBCB";
                }
            }
        }

        /// <summary>
        /// Precedence: unknown customer, then a ToSchedule intervention that already has an ended
        /// appointment, then blocked, then the default. CustomerColor uses the same order, so the
        /// two always describe the same case.
        /// </summary>
        public string CustomerIcon
        {
            get
            {
                if (IsCustomerUnknown) return "fa-warning";
                if (Intervention.Status == Model.Intervention.Status.InterventionStatusEnum.ToSchedule && HasOneEndedAppointment)
                    return "fa-pause-circle";
                return Intervention.Customer.IsBlocked ? "fa-lock" : "fa-user";
            }
        }
        public string CustomerColor
        {
            get
            {
                if (IsCustomerUnknown) return "#FFC107";
                if (Intervention.Status == Model.Intervention.Status.InterventionStatusEnum.ToSchedule && HasOneEndedAppointment)
                    return "#1C84C6";
                return Intervention.Customer.IsBlocked ? "#F44336" : "#CBCBCB";
            }
        }
        /// <summary>
        /// Unlike CustomerIcon and CustomerColor, this ignores the
        /// ToSchedule-with-ended-appointment case and only distinguishes unknown, unblocked and
        /// blocked customers.
        /// </summary>
        public string CustomerTextColor => IsCustomerUnknown ? "#FFC107" : !Intervention.Customer.IsBlocked ? "#1AB394" : "#F44336";

        public Color InterventionTypeBackgroundColor => Color.FromHex(Intervention.Type.Color);
        /// <summary>
        /// Derived from the background colour, so both change together when the intervention type
        /// changes.
        /// </summary>
        public Color InterventionTypeTextColor => InterventionTypeBackgroundColor.GetTextColor();
        public string InterventionTypeLabel => Intervention.Type.Name;

        /// <summary>
        /// Assigned only inside a main-thread callback in Initialize.
        /// </summary>
        public IUser ConnectedUser
        {
            get => _connectedUser;
            private set
            {
                _connectedUser = value;
                RaisePropertyChanged(nameof(ConnectedUser));
            }
        }

        public string InterventionRepairman
        {
            get => _interventionRepairman;
            private set
            {
                _interventionRepairman = value;
                RaisePropertyChanged(nameof(InterventionRepairman));
            }
        }

        public Color RepairmanColor
        {
            get => _repairmanColor;
            private set
            {
                _repairmanColor = value;
                RaisePropertyChanged(nameof(RepairmanColor));
            }
        }

        public bool IsMultiRepairmen
        {
            get => _isMultiRepairmen;
            private set
            {
                _isMultiRepairmen = value;
                RaisePropertyChanged(nameof(IsMultiRepairmen));
            }
        }

        public string LeftActionIcon
        {
            get => _leftActionIcon;
            private set
            {
                _leftActionIcon = value;
                RaisePropertyChanged(nameof(LeftActionIcon));
            }
        }

        public string LeftActionLabel
        {
            get => _leftActionLabel;
            private set
            {
                _leftActionLabel = value;
                RaisePropertyChanged(nameof(LeftActionLabel));
            }
        }

        public string LeftActionColor
        {
            get => _leftActionColor;
            private set
            {
                _leftActionColor = value;
                RaisePropertyChanged(nameof(LeftActionColor));
            }
        }

        public Color DetailsIconColor
        {
            get => _detailsIconColor;
            private set
            {
                _detailsIconColor = value;
                RaisePropertyChanged(nameof(DetailsIconColor));
            }
        }

        public Color DetailsTextColor
        {
            get => _detailsTextColor;
            private set
            {
                _detailsTextColor = value;
                RaisePropertyChanged(nameof(DetailsTextColor));
            }
        }

        /// <summary>
        /// Assigned only in Initialize, and only when the connected user lookup succeeds; until
        /// then it keeps the default false.
        /// </summary>
        public bool IsVisible
        {
            get => _isVisible;
            private set
            {
                _isVisible = value;
                RaisePropertyChanged(nameof(IsVisible));
            }
        }

        public bool IsInitializing
        {
            get => _isInitializing;
            private set
            {
                _isInitializing = value;
                RaisePropertyChanged(nameof(IsInitializing));
            }
        }

        /// <summary>
        /// Re-raises change notifications for the computed properties and the stored display
        /// values, so bindings re-read them after the intervention object has been updated
        /// elsewhere. A new computed property that depends on Intervention needs its own line here
        /// to refresh through this method.
        /// </summary>
        public void UpdateUi()
        {
            RaisePropertyChanged(nameof(InterventionTypeBackgroundColor));
            RaisePropertyChanged(nameof(InterventionTypeTextColor));
            RaisePropertyChanged(nameof(InterventionBorderColor));
            RaisePropertyChanged(nameof(InterventionTypeLabel));
            RaisePropertyChanged(nameof(InterventionRepairman));
            RaisePropertyChanged(nameof(IsNotToSchedule));
            RaisePropertyChanged(nameof(IsCustomerUnknown));
            RaisePropertyChanged(nameof(TimeColor));
            RaisePropertyChanged(nameof(TimeIcon));
            RaisePropertyChanged(nameof(TimeAppointment));
            RaisePropertyChanged(nameof(CustomerName));
            RaisePropertyChanged(nameof(CustomerColor));
            RaisePropertyChanged(nameof(CustomerIcon));
            RaisePropertyChanged(nameof(CustomerTextColor));
            RaisePropertyChanged(nameof(Address));
            RaisePropertyChanged(nameof(RepairmanColor));
            RaisePropertyChanged(nameof(HasPriority));
            RaisePropertyChanged(nameof(DetailsTextColor));
            RaisePropertyChanged(nameof(DetailsIconColor));
            RaisePropertyChanged(nameof(LeftActionColor));
            RaisePropertyChanged(nameof(LeftActionLabel));
            RaisePropertyChanged(nameof(LeftActionIcon));
            RaisePropertyChanged(nameof(IsMultiRepairmen));
        }

        /// <summary>
        /// Built fresh on each read from the contact when there is one, otherwise from the
        /// customer, keeping only numbers whose text is not empty. The result is an empty list when
        /// neither a contact nor a customer exists.
        /// </summary>
        private IEnumerable<IPhoneNumber> PhoneNumbers
        {
            get
            {
                if (Intervention.Contact is not null)
                    return new List<IPhoneNumber> { Intervention.Contact.HomePhoneNumber, Intervention.Contact.MobilePhoneNumber }.Where(x => !x.PhoneNumber.IsNullOrEmpty()).ToList();
                return IsCustomerUnknown ? new List<IPhoneNumber>() : new List<IPhoneNumber> { Intervention.Customer.HomePhone, Intervention.Customer.MobilePhone }.Where(x => !x.PhoneNumber.IsNullOrEmpty()).ToList();
            }
        }

        /// <summary>
        /// The null check covers the delegate never having been set; every path in this class sets
        /// it, starting with the constructor.
        /// </summary>
        private async Task LeftAction()
        {
            if (_leftAction is not null)
                await _leftAction.Invoke();
        }

        /// <summary>
        /// The customer checks run before the contact is considered, so an unknown customer stops
        /// here even when a contact with an address exists. Declining the blocked-customer prompt
        /// also stops before any navigation.
        /// </summary>
        private async Task LaunchNavigationMap()
        {
            if (IsCustomerUnknown)
            {
                await _userMessageManager.Dialog.DisplayAlert(AppResources.UnknownCustomer, string.Format(AppResources.UnableGetCustomerForIntervention, Environment.NewLine), AppResources.Ok);
                return;
            }

            if (Intervention.Customer.IsBlocked)
            {
                if (!await _userMessageManager.Dialog.DisplayAlert(AppResources.BlockedCustomer, AppResources.DoYouWantContinueWithBlockedCustomer, AppResources.Yes, AppResources.No))
                    return;
            }
            
            
            // The in-progress flag is raised after the prompts and lowered in finally, so it is
            // cleared on every return inside the try, including the early returns below, and when
            // Launch throws.
            _actionInProgressMessagingService.OnAction(this, true);
            try
            {
                // With contact coordinates, the advanced setting skips the question and uses them
                // directly. Otherwise the user chooses, and declining falls back to the contact's
                // postal address.
                if (Intervention.Contact?.Location is not null)
                {
                    if (Toolkit.AppSettings.AdvancedSettings.AlwaysFavorGeolocationData)
                    {
                        await _navigationMapService.Launch(Intervention.Contact.Location, Intervention.Contact.ReadableName);
                        return;
                    }

                    if (await _userMessageManager.Dialog.DisplayAlert(AppResources.Navigation, AppResources.DoYouWantUseGeolocationData, AppResources.Yes, AppResources.No))
                    {
                        await _navigationMapService.Launch(Intervention.Contact.Location, Intervention.Contact.ReadableName);
                        return;
                    }
                    await _navigationMapService.Launch(Intervention.Contact.Address);
                }
                else if (Intervention.Contact is not null)
                {
                    await _navigationMapService.Launch(Intervention.Contact.Address);
                }
                else
                {
                    // Reached only with no contact; Customer is known to be non-null because of
                    // the check at the top.
                    await _navigationMapService.Launch(Intervention.Customer.Address);
                }
            }
            finally
            {
                _actionInProgressMessagingService.OnAction(this, false);
            }
        }

        /// <summary>
        /// Looks up the invoice again instead of relying on cached state. A failed lookup, or a
        /// payment method outside the four mapped values, leaves the unpaid text in the dialog.
        /// </summary>
        private async Task ShowPaymentMethod()
        {
            IEither<string, IInvoice> invoice = await _invoiceService.GetByInterventionId(InterventionId, true).RunOnThread();
            string paymentMethodAsString = AppResources.InvoiceUnpaid;

            if (invoice.IsRight)
            {
                paymentMethodAsString = invoice.R.PaymentMethod switch
                {
                    InvoicePaymentMethodEnum.Check => AppResources.InvoicePaidWithCheck,
                    InvoicePaymentMethodEnum.Cash => AppResources.InvoicePaidWithCash,
                    InvoicePaymentMethodEnum.CreditCard => AppResources.InvoicePaidWithCreditCard,
                    InvoicePaymentMethodEnum.Transfer => AppResources.InvoicePaidWithTransfer,
                    _ => paymentMethodAsString
                };
            }

            await _userMessageManager.Dialog.DisplayAlert(AppResources.InvoicePaymentMethod, paymentMethodAsString, AppResources.Ok);
        }

        /// <summary>
        /// Uses the same unknown and blocked customer guards as navigation. With an invoice, a user
        /// who can manage intervention reports edits it while it is InProgress or ToSend; any other
        /// status, or a user without that right, gets the PDF. Without an invoice, only users with
        /// that right continue, and for anyone else nothing happens.
        /// </summary>
        private async Task NavigateToInvoice()
        {
            if (IsCustomerUnknown)
            {
                await _userMessageManager.Dialog.DisplayAlert(AppResources.UnknownCustomer, string.Format(AppResources.UnableGetCustomerForIntervention, Environment.NewLine), AppResources.Ok);
                return;
            }

            if (Intervention.Customer.IsBlocked)
            {
                if (!await _userMessageManager.Dialog.DisplayAlert(AppResources.BlockedCustomer, AppResources.DoYouWantContinueWithBlockedCustomer, AppResources.Yes, AppResources.No))
                    return;
            }

            IEither<string, IInvoice> result = await _invoiceService.GetByInterventionId(InterventionId, true).RunOnThread();
            if (result.IsRight)
            {
                switch (result.R.Status)
                {
                    case InvoiceStatusEnum.InProgress:
                    case InvoiceStatusEnum.ToSend:
                        if (ConnectedUser is not null && ConnectedUser.AuthorizedActions.Contains(UserAuthorizedActionEnum.ManageInterventionReports))
                            await _navigationManager.ShowEditInvoice(result.R.Id, Model.Document.ViewSourceEnum.Other);
                        else
                            await _navigationManager.ShowInvoicePdf(result.R.Id);
                        break;
                    default:
                        await _navigationManager.ShowInvoicePdf(result.R.Id);
                        break;
                }
            }
            else if (ConnectedUser is not null && ConnectedUser.AuthorizedActions.Contains(UserAuthorizedActionEnum.ManageInterventionReports))
            {
                // The report lookup only decides whether the transfer option is offered; a failed
                // lookup still allows creating an invoice.
                IEither<string, IInterventionReport> interventionReport = await _interventionReportService.GetByInterventionId(InterventionId, true).RunOnThread();
                string[] actionsForOption = CreateButtonsActionForInvoice(interventionReport);
                // More than one option exists only when transfer is allowed, and then the user
                // chooses. With just the create option the invoice is created without asking. The
                // readonly case returns no options and ends at the snackbar.
                if (actionsForOption.Length > 1)
                {
                    // Dismissing the sheet, or any label that does not convert to one of the two
                    // handled values, matches no case and does nothing.
                    var selectedAction = ActionSheetHelper.Convert(await _userMessageManager.Dialog.DisplayActionSheet(CustomerName, AppResources.ActionNothing, null, actionsForOption));
                    switch (selectedAction)
                    {
                        case ActionSheetEnum.CreateInvoice:
                            await CreateInvoice();
                            break;
                        case ActionSheetEnum.TransferToInvoice:
                            await TransferToInvoice(interventionReport.R);
                            break;
                    }
                }
                else if (!Configuration.IsReadonly)
                {
                    await CreateInvoice();
                }
                else
                {
                    _userMessageManager.Notifier.ShowSnackbar(AppResources.ActionNotAvailableWhenReadonlyEnabled);
                }
            }
        }

        /// <summary>
        /// Returns an empty array in readonly mode. Otherwise create always comes first, and
        /// transfer is added only for a validated report and a user who holds both
        /// ManageInterventionReports and ManageInvoices (AllOf, unlike the OneOf check in
        /// Initialize).
        /// </summary>
        private string[] CreateButtonsActionForInvoice(IEither<string, IInterventionReport> interventionReport)
        {
            if (Configuration.IsReadonly)
                return Array.Empty<string>();

            var buttons = new List<string> { AppResources.ActionCreateInvoice };
            if (interventionReport.IsRight && interventionReport.R.IsValidated && ConnectedUser is not null
                && ConnectedUser.AuthorizedActions.AllOf(UserAuthorizedActionEnum.ManageInterventionReports, UserAuthorizedActionEnum.ManageInvoices))
            {
                buttons.Add(AppResources.ActionTransferToInvoice);
            }

            return buttons.ToArray();
        }

        /// <summary>
        /// Brackets the service call with the in-progress flag, cleared in finally even when it
        /// throws. A Left result opens nothing and shows no message here.
        /// </summary>
        private async Task CreateInvoice()
        {
            _actionInProgressMessagingService.OnAction(this, true);
            try
            {
                IRight<Guid> invoiceId = await _invoiceService.Create(Intervention, ConnectedUser).RunOnThread();
                if (invoiceId.IsRight)
                {
                    await _navigationManager.ShowEditInvoice(invoiceId.R, Model.Document.ViewSourceEnum.Other);
                }
            }
            finally
            {
                _actionInProgressMessagingService.OnAction(this, false);
            }
        }

        /// <summary>
        /// Asks for confirmation before raising the in-progress flag, so declining never shows the
        /// busy state.
        /// </summary>
        private async Task TransferToInvoice(IInterventionReport interventionReport)
        {
            if (!await _userMessageManager.Dialog.DisplayAlert(AppResources.TransferToInvoice, AppResources.DoYouWantTransferInterventionReport, AppResources.Yes, AppResources.No))
                return;

            _actionInProgressMessagingService.OnAction(this, true);
            try
            {
                IRight<Guid> invoiceId = await _interventionReportService.TransferToInvoice(interventionReport, ConnectedUser).RunOnThread();
                if (invoiceId.IsRight)
                {
                    // ShowHome is awaited first, so the invoice editor opens after navigation has
                    // returned to the home page.
                    await _navigationManager.ShowHome(true);
                    await _navigationManager.ShowEditInvoice(invoiceId.R, Model.Document.ViewSourceEnum.Other);
                }
            }
            finally
            {
                _actionInProgressMessagingService.OnAction(this, false);
            }
        }

        /// <summary>
        /// Uses the same unknown and blocked customer guards as the other commands, then dials
        /// whatever PhoneNumbers yields, which can be an empty list.
        /// </summary>
        private async Task LaunchCallDialog()
        {
            if (IsCustomerUnknown)
            {
                await _userMessageManager.Dialog.DisplayAlert(AppResources.UnknownCustomer, string.Format(AppResources.UnableGetCustomerForIntervention, Environment.NewLine), AppResources.Ok);
                return;
            }

            if (Intervention.Customer.IsBlocked)
            {
                if (!await _userMessageManager.Dialog.DisplayAlert(AppResources.BlockedCustomer, AppResources.DoYouWantContinueWithBlockedCustomer, AppResources.Yes, AppResources.No))
                    return;
            }

            _actionInProgressMessagingService.OnAction(this, true);
            try
            {
                await _callService.Dial(PhoneNumbers);
            }
            finally
            {
                _actionInProgressMessagingService.OnAction(this, false);
            }
        }

        /// <summary>
        /// Returns null without a service call when the current appointment has no repairman id;
        /// otherwise it returns whatever the user service gives for that id.
        /// </summary>
        private async Task<IUser> GetInterventionRepairman()
        {
            if (!Intervention.CurrentAppointment.RepairmanId.HasValue)
                return null;

            return await _userService.Get(Intervention.CurrentAppointment.RepairmanId.Value).RunOnThread();
        }

        /// <summary>
        /// Checks every appointment of the intervention, not only the current one, so a ToSchedule
        /// intervention that was visited before counts as paused in CustomerIcon and CustomerColor.
        /// </summary>
        public bool HasOneEndedAppointment => Intervention.AllAppointments.Any(appointment => appointment.Status == AppointmentStatusEnum.Ended);

        /// <summary>
        /// The three lookups run one after another off-thread, and the colours are assigned
        /// afterwards on the main thread. The details are highlighted when customer requests or
        /// internal notes are non-empty after EnsureValidHtml, or when any equipment, attachment or
        /// qualifying custom field exists. For example, an intervention whose only custom field has
        /// an empty value keeps the plain colours.
        /// </summary>
        private async Task UpdateDetailsAction()
        {
            IList<IInterventionEquipmentInfo> equipments = await _equipmentService.Get(InterventionId).RunOnThread();
            IList<IInterventionAttachmentInfo> attachments = await _attachmentService.GetByInterventionId(InterventionId).RunOnThread();
            IList<IInterventionCustomField> customFields = await _customFieldService.GetByInterventionId(InterventionId).RunOnThread();
            Device.BeginInvokeOnMainThread(() =>
                {

                    if (!string.IsNullOrEmpty(Intervention.CustomerRequests.EnsureValidHtml()) || !string.IsNullOrEmpty(Intervention.InternalNotes.EnsureValidHtml())
                                                || equipments.Any() || attachments.Any() || customFields.Any(f => !string.IsNullOrEmpty(f.Value) && f.IsDisplayedOnMobile))
                    {
                        DetailsIconColor = Color.FromHex("1C84C6");
                        DetailsTextColor = Color.FromHex("1C84C6");
                    }
                    else
                    {
                        DetailsIconColor = Color.FromHex("616770");
                        DetailsTextColor = Color.FromHex("444951");
                    }
                }
            );
        }
        
        /// <summary>
        /// Icon, label and colour each raise a change notification, while the delegate is swapped
        /// silently because the command reads it at execution time. When several calls happen in
        /// one pass, only the last one is visible.
        /// </summary>
        private void UpdateLeftAction(string icon, string label, string color, Func<Task> action)
        {
            LeftActionIcon = icon;
            LeftActionLabel = label;
            LeftActionColor = color;
            _leftAction = action;
        }
    }
}
