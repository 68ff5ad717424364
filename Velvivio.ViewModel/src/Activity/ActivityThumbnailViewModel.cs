/*
 * Presents one activity as a list thumbnail: its time range, elapsed time, customer and address
 * text, status icons and colours, and a details button whose colour shows whether the intervention
 * has extra content. Most values are computed on each read from the activity and its intervention.
 * Only the repairman trigram, the multi-repairmen flag, the details colours, the administrator
 * flag and the initializing flag are stored and raise change notifications. Callers construct it
 * and then await Initialize, which loads the repairman and queries equipment, attachments and
 * custom fields before clearing IsInitializing. Reload refetches the intervention and runs
 * Initialize again.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using System.Diagnostics;
using Xamarin.Forms;
using Velvivio.Model.Activity;
using System.Runtime.CompilerServices;
using System.Windows.Input;
using Velvivio.Model.Intervention;
using Velvivio.Resource;
using Velvivio.ViewModel.Navigation;
using Velvivio.Toolkit;
using Velvivio.Toolkit.Extensions;
using Velvivio.Toolkit.ViewModel;
using Velvivio.Service.Intervention;
using Velvivio.Service.Intervention.Attachment;
using Velvivio.Service.Intervention.CustomField;
using Velvivio.Service.Intervention.Equipment;
using Velvivio.Service.User;
using Velvivio.Model.Intervention.Attachment;
using Velvivio.Model.Intervention.CustomField;
using Velvivio.Model.Intervention.Status;
using Velvivio.Model.Intervention.Equipment;
using Velvivio.Model.Intervention.Priority;
using Velvivio.Model.User;

namespace Velvivio.ViewModel.Activity
{
    public class ActivityThumbnailViewModel : ViewModelBase
    {
        readonly INavigationManager _navigationManager;
        readonly IUserService _userService;
        readonly IInterventionService _interventionService;
        readonly IInterventionEquipmentService _equipmentService;
        readonly IInterventionAttachmentService _attachmentService;
        readonly IInterventionCustomFieldService _customFieldService;
        readonly IActivity _activity;

        string _interventionRepairman;
        bool _isMultiRepairmen;
        Color _detailsIconColor;
        Color _detailsTextColor;
        bool _isAdministrator;
        bool _isInitializing;

        public ActivityThumbnailViewModel(INavigationManager navigationManager, IUserService userService, IInterventionService interventionService, IInterventionEquipmentService equipmentService
            , IInterventionAttachmentService attachmentService, IInterventionCustomFieldService customFieldService, IUser connectedUser, IActivity activity)
        {
            this._navigationManager = navigationManager;
            this._interventionService = interventionService;
            this._attachmentService = attachmentService;
            this._equipmentService = equipmentService;
            this._userService = userService;
            this._customFieldService = customFieldService;
            this._activity = activity;

            // Stays true from construction until Initialize completes or throws.
            IsInitializing = true;

            IsAdministrator = connectedUser.IsAdministrator;

            // The intervention is read when the command runs, not when it is created, so an
            // intervention replaced by Reload is the one shown.
            ShowDescriptionCommand = new Command(() =>
            {
                _navigationManager.ShowInterventionDetailPopup(_activity.Intervention);
            });
        }

        /// <summary>
        /// The finally block clears IsInitializing even if a service call throws, and the exception
        /// still reaches the caller. The details colours are only updated when the repairman lookup
        /// succeeds.
        /// </summary>
        public async Task Initialize()
        {
            try
            {
                var repairman = await GetInterventionRepairman();
                // Null when the activity has no repairman or the lookup returns null.
                InterventionRepairman = repairman?.Trigram;
                IsMultiRepairmen = Intervention.IsMultiRepairmen;

                await UpdateDetailsAction();
            }
            finally
            {
                IsInitializing = false;
            }
        }

        #region Consctructor Dependencies

        /// <summary>
        /// Skips the service call entirely when RepairmanId is unset.
        /// </summary>
        async Task<IUser?> GetInterventionRepairman()
        {
            if (!_activity.RepairmanId.HasValue)
                return null;

            return await _userService.Get(_activity.RepairmanId.Value);
        }

        #endregion

        /// <summary>
        /// The activity's intervention is replaced only when the result reports IsRight. Otherwise
        /// the old intervention is kept, but Initialize still runs against it.
        /// </summary>
        public async Task Reload()
        {
            var intervention = await _interventionService.Get(Intervention.Id, false);
            if (intervention.IsRight)
            {
                _activity.Intervention = intervention.R;
            }

            await Initialize();
        }

        public ICommand ShowDescriptionCommand { get; }

        public IIntervention Intervention => _activity.Intervention;

        public string InterventionDisplayId => Intervention.DisplayId;

        /// <summary>
        /// ElapsedTime is a count of minutes, and whole days are folded into the hours so the
        /// figure can pass 24. For example, 1530 minutes gives 1 day, 1 hour and 30 minutes, so
        /// hours = 25 and the result is "25 h 30".
        /// </summary>
        public string ElapsedTime
        {
            get
            {
                var intervalTime = TimeSpan.FromMinutes(_activity.ElapsedTime);
                int hours = intervalTime.Days * 24 + intervalTime.Hours;
                int minutes = intervalTime.Minutes;

                return $"{hours.ToString("D2")} h {minutes.ToString("D2")}";
            }
        }

        /// <summary>
        /// The unknown-customer test must come first because the later branches dereference
        /// Customer. The order of the tests sets the priority: unknown, then ToSchedule, then
        /// blocked.
        /// </summary>
        public string CustomerIcon
        {
            get
            {
                if (IsCustomerUnknown)
                    return "fa-warning";

                if (Intervention.Status == InterventionStatusEnum.ToSchedule)
                    return "fa-pause-circle";

                if (!Intervention.Customer.IsBlocked)
                    return "fa-user";
                else
                    return "fa-lock";
            }
        }

        /// <summary>
        /// Uses the same precedence as CustomerIcon, so each icon is paired with its matching
        /// colour.
        /// </summary>
        public string CustomerColor
        {
            get
            {
                if (IsCustomerUnknown)
                    return "#FFC107";

                if (Intervention.Status == InterventionStatusEnum.ToSchedule)
                    return "#1C84C6";

                if (!Intervention.Customer.IsBlocked)
                    return "#CBCBCB";
                else
                    return "#F44336";
            }
        }

        public string CustomerName => Intervention.CustomerName;

        /// <summary>
        /// There is no ToSchedule branch here, so the name colour depends only on whether the
        /// customer is unknown or blocked.
        /// </summary>
        public string CustomerTextColor
        {
            get
            {
                if (IsCustomerUnknown)
                    return "#FFC107";

                if (!Intervention.Customer.IsBlocked)
                    return "#1AB394";
                else
                    return "#F44336";
            }
        }

        /// <summary>
        /// Guard that the customer, address and city members check before dereferencing Customer.
        /// </summary>
        public bool IsCustomerUnknown => Intervention.Customer == null;

        /// <summary>
        /// The type's hex colour string is parsed on every read. InterventionTypeTextColor derives
        /// its contrast colour from this value.
        /// </summary>
        public Color InterventionTypeBackgroundColor => Color.FromHex(Intervention.Type.Color);

        public string InterventionTypeLabel => Intervention.Type.Name;

        public Color InterventionTypeTextColor => InterventionTypeBackgroundColor.GetTextColor();

        public string TimeIcon
        {
            get { return GetTimeIcon(); }
        }

        /// <summary>
        /// Follows the same branches as GetTimeIcon for ToSchedule and OnGoing, with suspension
        /// checked before overdue. Every other status is grey.
        /// </summary>
        public string TimeColor
        {
            get
            {
                switch (_activity.Intervention.Status)
                {
                    case InterventionStatusEnum.ToSchedule:
                        // A non-normal priority takes its colour from the priority helper,
                        // converted to hex.
                        if (Intervention.Priority != InterventionPriorityEnum.Normal)
                            return InterventionPriorityHelper.GetColor(Intervention.Priority).ToHex();
                        else
                            return "#CBCBCB";

                    case InterventionStatusEnum.OnGoing:

                        if (IsAppointmentIsSuspended)
                            return "#FFC107";

                        if (IsAppointmentSupposedToBeEnded)
                            return "#FF5722";

                        return "#CBCBCB";

                    default: return "#CBCBCB";
                }
            }
        }

        /// <summary>
        /// Shows bare times when both ends fall on the same day. Otherwise both ends carry their
        /// day and month, so a start at 22:00 and an end at 01:30 the next day are both shown with
        /// "(dd/MM)".
        /// </summary>
        public string TimeAppointment
        {
            get
            {
                var start = StartDate.ToString("HH:mm");
                var end = EndDate.ToString("HH:mm");

                if (StartDate.IsSameDay(EndDate))
                {
                    return start + " - " + end;
                }
                else
                {
                    start = StartDate.ToString("HH:mm (dd/MM)");
                    end = EndDate.ToString("HH:mm (dd/MM)");
                    return start + " - " + end;
                }
            }
        }

        public string InterventionRepairman
        {
            get => _interventionRepairman;
            private set { _interventionRepairman = value; RaisePropertyChanged(); }
        }

        public bool IsMultiRepairmen
        {
            get => _isMultiRepairmen;
            private set { _isMultiRepairmen = value; RaisePropertyChanged(); }
        }

        /// <summary>
        /// An executed time wins once it is recorded, and the planned time is used otherwise. The
        /// start and end fall back independently, so an executed start can pair with a planned end.
        /// </summary>
        public DateTime StartDate => _activity.ExecutedStartDateTime ?? _activity.PlannedStartDateTime;

        public DateTime EndDate => _activity.ExecutedEndDateTime ?? _activity.PlannedEndDateTime;

        /// <summary>
        /// A contact's address takes precedence over the customer's. With no contact and an unknown
        /// customer, the address counts as empty. Address and City apply the same precedence.
        /// </summary>
        public bool IsAddressEmpty
        {
            get
            {
                if (_activity.Intervention.Contact != null)
                    return Intervention.Contact.Address.Street.TryTrim().IsNullOrEmpty();
                else
                    return IsCustomerUnknown || Intervention.Customer.Address.Street.TryTrim().IsNullOrEmpty();
            }
        }

        public string Address
        {
            get
            {
                // Returns string.Empty rather than dereferencing a missing customer.
                if (_activity.Intervention.Contact != null)
                    return Intervention.Contact.Address.Street.TryTrim();
                else
                    return IsCustomerUnknown
                        ? string.Empty
                        : Intervention.Customer.Address.Street.TryTrim();
            }
        }

        public string City
        {
            get
            {
                if (_activity.Intervention.Contact != null)
                    return Intervention.Contact.Address.ToShortReadableAddress();
                else
                    return IsCustomerUnknown
                       ? string.Empty
                       : Intervention.Customer.Address.ToShortReadableAddress();
            }
        }

        public Color DetailsIconColor
        {
            get => _detailsIconColor;
            private set { _detailsIconColor = value; RaisePropertyChanged(); }
        }

        public Color DetailsTextColor
        {
            get => _detailsTextColor;
            private set { _detailsTextColor = value; RaisePropertyChanged(); }
        }

        public bool IsAdministrator
        {
            get => _isAdministrator;
            private set { _isAdministrator = value; RaisePropertyChanged(); }
        }

        public bool IsInitializing
        {
            get => _isInitializing;
            private set { _isInitializing = value; RaisePropertyChanged(); }
        }

        #region Helpers

        /// <summary>
        /// Chooses the time icon from the intervention status, and for OnGoing also from the
        /// appointment state.
        /// </summary>
        string GetTimeIcon()
        {
            switch (_activity.Intervention.Status)
            {
                case InterventionStatusEnum.ToSchedule:
                    return _activity.Intervention.Priority == InterventionPriorityEnum.Normal ? "fa-hourglass-start" : "fa-flag";

                case InterventionStatusEnum.OnGoing:

                    if (IsAppointmentIsSuspended)
                        return "fa-pause-circle";

                    if (IsAppointmentSupposedToBeEnded)
                        return "fa-exclamation-triangle";

                    return "fa-hourglass-half";

                case InterventionStatusEnum.WaitingForPayment:
                    return "fa-hourglass-end";

                case InterventionStatusEnum.Paid:
                    return "fa-close";

                default: return "fa-clock-o";
            }
        }

        bool IsAppointmentIsSuspended => _activity.Status == Model.Appointment.Status.AppointmentStatusEnum.OnBreak;

        /// <summary>
        /// Only a started appointment can be overdue. Because this compares the planned end with
        /// the local clock on every read, its value changes over time without any change
        /// notification.
        /// </summary>
        bool IsAppointmentSupposedToBeEnded
        {
            get
            {
                if (_activity.Status != Model.Appointment.Status.AppointmentStatusEnum.Started)
                    return false;

                return _activity.PlannedEndDateTime < DateTime.Now;
            }
        }

        /// <summary>
        /// Runs three lookups one after another, each awaited before the next. The button is
        /// highlighted blue when any extra content exists; otherwise the icon and the text get two
        /// different greys.
        /// </summary>
        async Task UpdateDetailsAction()
        {
            var equipments = await _equipmentService.Get(Intervention.Id);
            var attachments = await _attachmentService.GetByInterventionId(Intervention.Id);
            var customFields = await _customFieldService.GetByInterventionId(Intervention.Id).RunOnThread();

            if (!string.IsNullOrEmpty(Intervention.CustomerRequests.EnsureValidHtml())
                  || !string.IsNullOrEmpty(Intervention.InternalNotes.EnsureValidHtml())
                  || equipments.Any()
                  || attachments.Any()
                  || customFields.Any(f => !string.IsNullOrEmpty(f.Value) && f.IsDisplayedOnMobile))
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

        #endregion
    }
}
