/*
 * Shows the header details of one intervention and lets the user edit its customer requests text.
 * Initialize copies display strings and formatted spans from the intervention and decides whether
 * the user may edit. SwitchEditionModeCommand then toggles between viewing and editing. On leaving
 * edit mode it checks the HTML text length and saves it through the intervention service, and a
 * successful save updates the model in memory and broadcasts the intervention update. Initialize
 * must run before the command is used, because saving reads _intervention.
 */
using System.Threading.Tasks;
using System.Windows.Input;
using Velvivio.Model.Appointment;
using Velvivio.Model.Intervention;
using Velvivio.Model.User;
using Velvivio.Model.User.AuthorizedAction;
using Velvivio.Resource;
using Velvivio.Service.Intervention;
using Velvivio.Service.Messaging.Intervention;
using Velvivio.Toolkit;
using Velvivio.Toolkit.Command;
using Velvivio.Toolkit.Extensions;
using Velvivio.Toolkit.UserMessage;
using Velvivio.Toolkit.ViewModel;
using Velvivio.ViewModel.Navigation;
using Xamarin.Forms;

namespace Velvivio.ViewModel.Intervention.Detail
{
    public class InterventionDetailCustomerRequestsViewModel : ViewModelBase,
        IInterventionDetailCustomerRequestsViewModel
    {
        private readonly IInterventionService _interventionService;
        private readonly IInterventionMessagingService _interventionMessagingService;
        private readonly IUserMessageManager _userMessageManager;
        private bool _canEditCustomerRequests;
        private bool _isEditing;
        private IIntervention _intervention;
        /// <summary>
        /// Every display field starts empty, so bindings read empty text rather than null until
        /// Initialize runs.
        /// </summary>
        private string _reopenDate = string.Empty;
        private string _clientCode = string.Empty;
        private string _displayId = string.Empty;
        private FormattedString _creator = string.Empty;
        private FormattedString _startingPoint = string.Empty;
        private string _address = string.Empty;
        private string _customerRequests = string.Empty;

        public InterventionDetailCustomerRequestsViewModel(IInterventionService interventionService,
            IInterventionMessagingService interventionMessagingService,
            IUserMessageManager userMessageManager,
            INavigationManager navigationManager)
        {
            _interventionService = interventionService;
            _interventionMessagingService = interventionMessagingService;
            _userMessageManager = userMessageManager;

            // The command can run only when the configuration isn't read-only and the user may
            // edit; the CanEditCustomerRequests setter re-queries it.
            SwitchEditionModeCommand =
                new AsyncCommand(DoSwitchEditionMode, () => !Configuration.IsReadonly && CanEditCustomerRequests);
            ClosePopupCommand = new Command(navigationManager.ClosePopup);
        }

        public IAsyncCommand SwitchEditionModeCommand { get; }
        public ICommand ClosePopupCommand { get; }

        public string ReopenDate
        {
            get => _reopenDate;
            private set
            {
                _reopenDate = value;
                RaisePropertyChanged();
            }
        }

        public string ClientCode
        {
            get => _clientCode;
            private set
            {
                _clientCode = value;
                RaisePropertyChanged();
            }
        }

        public string DisplayId
        {
            get => _displayId;
            private set
            {
                _displayId = value;
                RaisePropertyChanged();
            }
        }

        public FormattedString Creator
        {
            get => _creator;
            private set
            {
                _creator = value;
                RaisePropertyChanged();
            }
        }

        public FormattedString StartingPoint
        {
            get => _startingPoint;
            private set
            {
                _startingPoint = value;
                RaisePropertyChanged();
            }
        }

        public string Address
        {
            get => _address;
            private set
            {
                _address = value;
                RaisePropertyChanged();
            }
        }

        public string CustomerRequests
        {
            get => _customerRequests;
            // The background colour is computed from this text, so its change notification is
            // raised as well.
            set
            {
                _customerRequests = value;
                RaisePropertyChanged();
                RaisePropertyChanged(nameof(CustomerRequestsBackgroundColor));
            }
        }

        public bool CanEditCustomerRequests
        {
            get => _canEditCustomerRequests;
            private set
            {
                _canEditCustomerRequests = value;
                RaisePropertyChanged();
                SwitchEditionModeCommand?.ChangeCanExecute();
            }
        }

        /// <summary>
        /// The toolbar icon follows the mode: the save icon while editing and the pencil otherwise.
        /// The IsEditing setter raises this property's change.
        /// </summary>
        public string IconEdit
        {
            get
            {
                if (IsEditing)
                {
                    return "fa_save.png";
                }

                return "fa_pencil.png";
            }
        }

        public bool IsEditing
        {
            get => _isEditing;
            private set
            {
                _isEditing = value;
                RaisePropertyChanged();
                RaisePropertyChanged(nameof(IconEdit));
            }
        }

        /// <summary>
        /// Uses the configured error colour when the normalized HTML is over 4096 characters, the
        /// same limit DoSwitchEditionMode enforces before saving; otherwise the background is
        /// white.
        /// </summary>
        public Color CustomerRequestsBackgroundColor
        {
            get
            {
                var customerRequests = CustomerRequests.EnsureValidHtml();
                if (customerRequests.Length > 4096)
                {
                    return Configuration.FieldColorError;
                }

                return Color.White;
            }
        }

        /// <summary>
        /// Fills every display property from the intervention and sets the edit right for the given
        /// user; it keeps the intervention for later saves.
        /// </summary>
        public void Initialize(IUser connectedUser, IIntervention intervention)
        {
            _intervention = intervention;
            // The reopen date is shown as dd/MM/yyyy inside the localized ReopenedOn pattern, or
            // as empty text when the intervention has no reopen date.
            ReopenDate = intervention.ReopenDate.HasValue
                ? string.Format(AppResources.ReopenedOn, intervention.ReopenDate.Value.ToString("dd/MM/yyyy"))
                : string.Empty;
            ClientCode = !string.IsNullOrEmpty(intervention.Customer?.ExternalId)
                ? AppResources.CustomerCode + " : " + intervention.Customer.ExternalId
                : string.Empty;
            // The contact's address takes precedence. The customer's address is used only when
            // there is no contact, and with neither the address is empty.
            if (intervention.Contact != null)
            {
                Address = intervention.Contact.Address.ToLongReadableAddress();
            }
            else
            {
                Address = intervention.Customer == null ? string.Empty : intervention.Customer.Address.ToLongReadableAddress();
            }

            if (intervention.Owner == null)
            {
                Creator = string.Empty;
            }
            else
            {
                Creator = BuildCreator(intervention.Owner);
            }

            DisplayId = intervention.DisplayId;
            StartingPoint = BuildStartingPoint(intervention.CurrentAppointment);
            CustomerRequests = intervention.CustomerRequests.EnsureValidHtml();
            // The right comes from the EditCustomFieldsInterventionsMobile action or from the
            // user's id matching the owner's; setting it refreshes the command's CanExecute.
            CanEditCustomerRequests = connectedUser.AuthorizedActions.Contains(UserAuthorizedActionEnum.EditCustomFieldsInterventionsMobile) ||
                                      intervention.Owner?.Id == connectedUser.Id;
        }
        
        /// <summary>
        /// The first call enters edit mode. The next call normalizes the HTML, rejects it with an
        /// alert if it is over 4096 characters, and otherwise saves it. Edit mode ends only after a
        /// successful save, so after a length error or a failed save the user stays in the editor
        /// with the text kept.
        /// </summary>
        private async Task DoSwitchEditionMode()
        {
            if (IsEditing)
            {
                CustomerRequests = CustomerRequests.EnsureValidHtml();
                if (CustomerRequests.Length > 4096)
                {
                    await _userMessageManager.Dialog.DisplayAlert(AppResources.InterventionDetails,
                        AppResources.CustomerRequestsExceedMaximumLenght, AppResources.Ok);
                    return;
                }

                if (await _interventionService.UpdateCustomerRequests(_intervention, CustomerRequests).RunOnThread())
                {
                    // The in-memory intervention changes only after the service accepts the
                    // update, and the broadcast that follows carries the new text.
                    _intervention.UpdateCustomerRequests(CustomerRequests);
                    _interventionMessagingService.OnUpdateIntervention(this, _intervention);
                    _userMessageManager.Notifier.ShowSnackbar(AppResources.ChangesSaved);
                    IsEditing = false;
                }
                else
                {
                    await _userMessageManager.Dialog.DisplayAlert(AppResources.InterventionDetails,
                        AppResources.UnableSaveChanges, AppResources.Ok);
                }
            }
            else
            {
                IsEditing = true;
            }
        }

        /// <summary>
        /// Builds a bold localized Creator label followed by the owner's full name; a null owner
        /// gives an empty FormattedString.
        /// </summary>
        private static FormattedString BuildCreator(IUser owner)
        {
            var formattedText = new FormattedString();
            if (owner == null)
            {
                return formattedText;
            }

            formattedText.Spans.Add(new Span {FontAttributes = FontAttributes.Bold, Text = AppResources.Creator + " : "});
            formattedText.Spans.Add(new Span {Text = owner.Fullname});

            return formattedText;
        }

        /// <summary>
        /// Returns empty spans when there is no current appointment or its starting point is
        /// NotSpecified; otherwise it gives a bold label followed by the readable label from
        /// AppointmentStartingPointHelper.
        /// </summary>
        private static FormattedString BuildStartingPoint(IAppointment appointment)
        {
            var formattedText = new FormattedString();
            if (appointment == null || appointment.StartingPoint == Model.Appointment.StartingPoint.AppointmentStartingPointEnum.NotSpecified)
            {
                return formattedText;
            }

            formattedText.Spans.Add(new Span
            {
                FontAttributes = FontAttributes.Bold,
                Text = AppResources.StartingPoint + " : "
            });
            formattedText.Spans.Add(new Span
            {
                Text = Model.Appointment.StartingPoint.AppointmentStartingPointHelper.ToLabel(appointment.StartingPoint)
            });

            return formattedText;
        }
    }
}
