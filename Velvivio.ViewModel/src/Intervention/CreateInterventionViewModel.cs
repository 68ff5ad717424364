/*
 * Collects the input for a new intervention for one customer and saves it, either alone or with an
 * appointment that is started now or scheduled. Initialize must run first: it loads the
 * intervention types and the connected user's authorized actions, and it stores the customer, the
 * optional calendar date and the optional after-save callback that later steps read. The bound
 * text and index properties drive IsValidateEnable and the field colors. ValidateCommand runs
 * Validate, which builds an InterventionModel in memory and then either opens the add-appointment
 * screen for a chosen date, offers an action sheet based on the user's rights, or saves directly.
 * Every successful save broadcasts the new intervention, shows a snackbar and leaves through
 * GoToView.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Threading.Tasks;
using Velvivio.Model.Appointment;
using Velvivio.Model.Appointment.ScheduleType;
using Velvivio.Model.Appointment.StartingPoint;
using Velvivio.Model.Appointment.Status;
using Velvivio.Model.Customer;
using Velvivio.Model.Intervention;
using Velvivio.Model.Intervention.Priority;
using Velvivio.Model.Intervention.Status;
using Velvivio.Model.Intervention.Type;
using Velvivio.Model.Settings;
using Velvivio.Model.User;
using Velvivio.Model.User.AuthorizedAction;
using Velvivio.Model.View;
using Velvivio.Resource;
using Velvivio.Service.Appointment;
using Velvivio.Service.Intervention;
using Velvivio.Service.InterventionType;
using Velvivio.Service.Messaging.Intervention;
using Velvivio.Service.Settings;
using Velvivio.Service.User;
using Velvivio.Toolkit;
using Velvivio.Toolkit.ActionSheet;
using Velvivio.Toolkit.Command;
using Velvivio.Toolkit.Extensions;
using Velvivio.Toolkit.Helper;
using Velvivio.Toolkit.UserMessage;
using Velvivio.ViewModel.Appointment;
using Velvivio.ViewModel.Messaging.ActionInProgress;
using Velvivio.ViewModel.Messaging.Appointment;
using Velvivio.ViewModel.Navigation;
using Xamarin.Forms;
using Color = Xamarin.Forms.Color;

namespace Velvivio.ViewModel.Intervention
{
    public class CreateInterventionViewModel : Toolkit.ViewModel.ViewModelBase, ICreateInterventionViewModel
    {
        private readonly ISettingsService _settingsService;
        private readonly IInterventionMessagingService _interventionMessagingService;
        private readonly IInterventionService _interventionService;
        private readonly IInterventionTypeService _interventionTypeService;
        private readonly IUserMessageManager _userMessageManager;
        private readonly IActionInProgressMessagingService _actionInProgressMessagingService;
        private readonly IAppointmentMessagingService _appointmentMessagingService;
        private readonly IUserService _userService;
        private readonly INavigationManager _navigationManager;

        /// <summary>
        /// Types kept in service order; InterventionTypeSelectedIndex indexes into this list and
        /// InterventionTypes exposes the names in the same order, so a picker position maps
        /// directly to an element here.
        /// </summary>
        private IList<IInterventionType> _interventionTypes;
        private ICustomerInfo _customerSelected;
        /// <summary>
        /// Null means no date was chosen beforehand; Validate uses this to choose between the
        /// action-sheet path and the add-appointment screen.
        /// </summary>
        private ICalendarDate _calendarDate;
        /// <summary>
        /// Optional step awaited after a successful save in place of returning to the previous
        /// planning view.
        /// </summary>
        private Func<Task> _callbackGoToView;
        private string _customerRequests;
        private string _internalNotes;
        private int _interventionTypeSelectedIndex;
        private bool _isActionRunning;
        /// <summary>
        /// Starts empty and is replaced only when Initialize finds a connected user, so until then,
        /// or if that lookup fails, neither the start nor the schedule choice is offered.
        /// </summary>
        private IList<UserAuthorizedActionEnum> _authorizedActions;
        
        public CreateInterventionViewModel(
            ISettingsService settingsService,
            IInterventionMessagingService interventionMessagingService,
            IInterventionService interventionService,
            IInterventionTypeService interventionTypeService,
            IAppointmentService appointmentService,
            IUserMessageManager userMessageManager,
            IActionInProgressMessagingService actionInProgressMessagingService,
            IAppointmentMessagingService appointmentMessagingService,
            IUserService userService,
            INavigationManager navigationManager
        )
        {
            _settingsService = settingsService;
            _interventionMessagingService = interventionMessagingService;
            _interventionService = interventionService;
            _interventionTypeService = interventionTypeService;
            _userMessageManager = userMessageManager;
            _actionInProgressMessagingService = actionInProgressMessagingService;
            _appointmentMessagingService = appointmentMessagingService;
            _userService = userService;
            _navigationManager = navigationManager;

            // Collections and texts begin empty rather than null because the color and validation
            // getters read them, and may be bound, before Initialize has run.
            _interventionTypes = new List<IInterventionType>();
            _customerRequests = String.Empty;
            _internalNotes = String.Empty;
            _authorizedActions = new List<UserAuthorizedActionEnum>();

            // Validate assumes the selected index is within the type list, which is one of the
            // conditions IsValidateEnable checks.
            ValidateCommand = new AsyncCommand(Validate);
        }

        /// <summary>
        /// Loads the types and the connected user before storing the arguments, then picks the
        /// default type and raises change notifications so bound fields refresh once everything is
        /// in place. Returns true on every path through this method; a failed user lookup only
        /// leaves the authorized actions empty.
        /// </summary>
        public async Task<bool> Initialize(ICustomerInfo customerSelected, ICalendarDate calendarDate, Func<Task>? callbackGoToView = null)
        {
            var interventionTypes = await _interventionTypeService
                .Get()
                .RunOnThread();
            
            var user = await _userService
                .GetConnectedUser()
                .RunOnThread();

            if (user.IsRight)
            {
                _authorizedActions = user.R.AuthorizedActions;
            }
            
            _interventionTypes = interventionTypes;
            _customerSelected = customerSelected;
            _calendarDate = calendarDate;
            _callbackGoToView = callbackGoToView;

            // Notes go through the InternalNotes setter, not the field, so the background color
            // and validate state are refreshed too; empty notes leave the current text as it was.
            var internalNotes = customerSelected.Notes.EnsureValidHtml();
            if (!String.IsNullOrEmpty(internalNotes))
            {
                InternalNotes = internalNotes;
            }

            // The first type flagged IsDefault wins; with none flagged FindIndex returns -1 and
            // index 0 is used. For types [A, B default, C default] the index is 1. With an empty
            // list the index is still 0, and IsValidateEnable then stays false.
            var defaultInterventionTypeIndexOf = _interventionTypes
                .ToList()
                .FindIndex(type => type.IsDefault);

            _interventionTypeSelectedIndex = defaultInterventionTypeIndexOf == -1 ? 0 : defaultInterventionTypeIndexOf;

            
            // The computed properties have no setters, so their notifications are raised here
            // after the fields they read have been assigned.
            RaisePropertyChanged(nameof(InterventionTypes));
            RaisePropertyChanged(nameof(InterventionTypeSelectedIndex));
            
            RaisePropertyChanged(nameof(CustomerAddress));
            RaisePropertyChanged(nameof(CustomerName));
            
            RaisePropertyChanged(nameof(IsValidateEnable));
            RaisePropertyChanged(nameof(ButtonValidateColor));

            return true;
        }
        
        /// <summary>
        /// Rebuilt from the stored types on each read; names appear in the same order as the list
        /// that the selected index refers to.
        /// </summary>
        public IList<string> InterventionTypes => 
            _interventionTypes
                .Select(x => x.Name)
                .ToList();

        /// <summary>
        /// Postal code and city joined by a single space; empty while no customer has been set.
        /// </summary>
        public string CustomerAddress =>
            _customerSelected != null 
                ? _customerSelected.BillingAddress.PostalCode + " " + _customerSelected.BillingAddress.City
                : string.Empty;
        
        public string CustomerName =>
            _customerSelected != null 
                ? _customerSelected.ReadableName 
                : string.Empty;
        
        /// <summary>
        /// Each edit also raises the background color and the validate state because both are
        /// computed from this text's length.
        /// </summary>
        public string CustomerRequests
        {
            get => _customerRequests;
            set
            {
                _customerRequests = value;
                
                RaisePropertyChanged(nameof(CustomerRequests));
                RaisePropertyChanged(nameof(CustomerRequestsBackgroundColor));
                
                RaisePropertyChanged(nameof(IsValidateEnable));
                RaisePropertyChanged(nameof(ButtonValidateColor));
            }
        }
        
        public string InternalNotes
        {
            get => _internalNotes;
            set
            {
                _internalNotes = value;
                RaisePropertyChanged(nameof(InternalNotes));
                RaisePropertyChanged(nameof(InternalNotesBackgroundColor));
                
                RaisePropertyChanged(nameof(IsValidateEnable));
                RaisePropertyChanged(nameof(ButtonValidateColor));
            }
        }
        
        /// <summary>
        /// An index past the end becomes 0; with three types, setting 5 stores 0. Negative values
        /// are stored as given, and IsValidateEnable then reports false for them.
        /// </summary>
        public int InterventionTypeSelectedIndex {
            get => _interventionTypeSelectedIndex;
            set
            {
                _interventionTypeSelectedIndex = value > InterventionTypes.Count - 1 ? 0 : value;

                RaisePropertyChanged(nameof(InterventionTypeSelectedIndex));
                
                RaisePropertyChanged(nameof(IsValidateEnable));
                RaisePropertyChanged(nameof(ButtonValidateColor));
            } 
        }

        public IAsyncCommand ValidateCommand { get; }

        /// <summary>
        /// Every condition must hold: a customer, an index within the list, a non-empty list, and
        /// both texts at most 4096 characters after EnsureValidHtml, the same form that Validate
        /// saves. A length of 4096 passes and 4097 fails.
        /// </summary>
        public bool IsValidateEnable =>
            _customerSelected != null
            && _interventionTypeSelectedIndex >= 0 
            && _interventionTypeSelectedIndex <= _interventionTypes.Count - 1
            && _interventionTypes.Count > 0 
            && _customerRequests.EnsureValidHtml().Length <= 4096
            && _internalNotes.EnsureValidHtml().Length <= 4096;
            
        /// <summary>
        /// Set around saves and navigation so the view can reflect work in progress; each setter
        /// raises only its own notification.
        /// </summary>
        public bool IsActionRunning
        {
            get => _isActionRunning;
            set
            {
                _isActionRunning = value;
                RaisePropertyChanged(nameof(IsActionRunning));
            }
        }

        /// <summary>
        /// Uses the same 4096 limit as IsValidateEnable, so this field shows the error color
        /// exactly when its own length makes validation fail.
        /// </summary>
        public Color CustomerRequestsBackgroundColor => 
            CustomerRequests.EnsureValidHtml().Length <= 4096 
                ? Color.White 
                : Configuration.FieldColorError;
        
        public Color InternalNotesBackgroundColor =>
            InternalNotes.EnsureValidHtml().Length <= 4096
                ? Color.White
                : Configuration.FieldColorError;

        /// <summary>
        /// When validation is disabled the color comes from DeviceHelper.OnPlatform, and one of its
        /// two values equals the enabled color, so on that platform the button does not change
        /// color.
        /// </summary>
        public Color ButtonValidateColor =>
            IsValidateEnable
                ? Color.FromHex("1C84C6")
                : DeviceHelper.OnPlatform(Color.FromHex("8ABEDF"), Color.FromHex("1C84C6"));


        /// <summary>
        /// Precondition: the selected index is within _interventionTypes, since ElementAt throws
        /// otherwise. A missing connected user or missing planning settings ends with an alert
        /// before anything is built or saved.
        /// </summary>
        private async Task Validate()
        {
            var interventionType = _interventionTypes.ElementAt(_interventionTypeSelectedIndex);
            var interventionTypeSelected = new InterventionTypeSelected(interventionType);
            
            var connectedUser = await _userService
                .GetConnectedUser()
                .RunOnThread();

            if (connectedUser.IsLeft)
            {
                await _userMessageManager.Dialog
                    .DisplayAlert(
                        AppResources.NewIntervention,
                        AppResources.NewInterventionFailed,
                        AppResources.Ok
                    );
                return;
            }

            var planning = await _settingsService
                .GetPlanning()
                .RunOnThread(); 
            if (planning.IsLeft)
            {
                await _userMessageManager.Dialog
                    .DisplayAlert(
                        AppResources.NewIntervention,
                        AppResources.NewInterventionFailed,
                        AppResources.Ok
                    );
                return;
            }
            
            var planningSettings = planning.R;
            // The number comes from the service; BuildDisplayId then adds the formatted prefix and
            // zero padding.
            var interventionNextId = await _interventionService
                .GetNextDisplayId();

            var displayId = BuildDisplayId(planningSettings, interventionNextId);
            
            // Built in memory only; one of the branches below saves it, each passing on the chosen
            // type's SMS and synchronization flags.
            var newIntervention = new InterventionModel(
                Guid.NewGuid(),
                DateTime.Now,
                displayId,
                null,
                null,
                connectedUser.R,
                _customerSelected.ToCustomerIntervention(),
                interventionTypeSelected,
                InterventionStatusEnum.ToSchedule,
                InterventionPriorityEnum.Normal,
                AppointmentModel.Empty(),
                new List<IAppointment>(),
                new List<IAppointment>(),
                CustomerRequests.EnsureValidHtml(),
                InternalNotes.EnsureValidHtml(),
                null,
                null
            );

            // Without a preselected date the user may be asked how to continue; with one, the
            // add-appointment screen opens directly for that date.
            if (_calendarDate == null)
            {
                await AddAppointmentIfNeeded(newIntervention, interventionType.IsSmsNotificationEnabled,
                    interventionType.IsSynchronizationEnabled);
            }
            else
            {
                await AddAppointmentFromSelectedDate(newIntervention, interventionType.IsSmsNotificationEnabled, interventionType.IsSynchronizationEnabled);
            }
        }

        private async Task AddAppointmentIfNeeded(IIntervention newIntervention, bool isSmsNotificationEnabled, bool isSynchronizationEnabled)
        {
            // Users who fail this check get no sheet and go straight to the direct save in the
            // else branch.
            if (_authorizedActions.OneOf(UserAuthorizedActionEnum.StartInterventionsMobile, UserAuthorizedActionEnum.ScheduleInterventionsMobile))
            {
                var buttons = CreateButtonsActionForIntervention();

                // The ActionNothing label is passed as the sheet's cancel button, no destructive
                // button is given, and the offered buttons depend on the user's rights.
                var action = await _userMessageManager.Dialog
                    .DisplayActionSheet(
                        newIntervention.CustomerName,
                        AppResources.ActionNothing,
                        null,
                        buttons
                    );

                // The sheet's "nothing" button (Nothing) is handled like Cancel: it still saves the
                // job without an appointment, the same as CreateIntervention. Any label that
                // cannot be converted ends in the not-implemented alert and saves nothing.
                var actionSheetValue = ActionSheetHelper.Convert(action);
                switch (actionSheetValue)
                {
                    case ActionSheetEnum.StartAnAppointment:
                    {
                        // Cleared in the finally of CreateInterventionWithAppointmentStarted,
                        // which also runs when that method returns early for a missing user; its
                        // bool result is not used here.
                        IsActionRunning = true;

                        await CreateInterventionWithAppointmentStarted(
                            newIntervention, isSmsNotificationEnabled, isSynchronizationEnabled
                        );
                        break;
                    }
                    case ActionSheetEnum.ScheduleAnAppointment:
                    {
                        // The handler is registered before the calendar opens so that an
                        // appointment created there leads to NewPlan; the intervention is not
                        // saved until that message arrives.
                        BindAppointmentAdded(newIntervention, isSmsNotificationEnabled, isSynchronizationEnabled);
                        await _navigationManager.ShowCalendarForIntervention(newIntervention, null, false, false);

                        break;
                    }    
                    case ActionSheetEnum.CreateIntervention:
                    case ActionSheetEnum.Cancel:
                    case ActionSheetEnum.Nothing:
                    {
                        // Saves the intervention alone with status ToSchedule and priority Normal;
                        // the finally clears the flag after success, failure or an exception.
                        IsActionRunning = true;
                        try
                        {
                            var success = await _interventionService
                                .New(
                                    newIntervention.Id,
                                    _customerSelected.Id,
                                    newIntervention.Owner.Id,
                                    newIntervention.DisplayId,
                                    newIntervention.CustomerRequests,
                                    newIntervention.InternalNotes,
                                    newIntervention.Type,
                                    isSmsNotificationEnabled,
                                    isSynchronizationEnabled,
                                    InterventionStatusEnum.ToSchedule,
                                    InterventionPriorityEnum.Normal
                                )
                                .RunOnThread();

                            if (success)
                            {
                                _interventionMessagingService.OnCreateIntervention(this, newIntervention);
                                _userMessageManager.Notifier.ShowSnackbar(AppResources.InterventionCreated);

                                await GoToView();
                            }
                            else
                            {
                                await _userMessageManager.Dialog
                                    .DisplayAlert(
                                        AppResources.NewIntervention,
                                        AppResources.NewInterventionFailed,
                                        AppResources.Ok
                                    );
                            }

                        }
                        finally
                        {
                            IsActionRunning = false;
                        }

                        break;
                    }
                    // The alert title is the raw label returned by the sheet.
                    default:
                    {
                        await _userMessageManager.Dialog
                            .DisplayAlert(
                                action,
                                AppResources.FeatureNotYetImplemented,
                                AppResources.Ok
                            );
                        break;
                    }
                }   
            }
            else
            {
                // Same direct save as the sheet's create choice, used when the user lacks the
                // rights checked above.
                IsActionRunning = true;
                try
                {
                    var success = await _interventionService
                        .New(
                            newIntervention.Id,
                            _customerSelected.Id,
                            newIntervention.Owner.Id,
                            newIntervention.DisplayId,
                            newIntervention.CustomerRequests,
                            newIntervention.InternalNotes,
                            newIntervention.Type,
                            isSmsNotificationEnabled,
                            isSynchronizationEnabled,
                            InterventionStatusEnum.ToSchedule,
                            InterventionPriorityEnum.Normal
                        )
                        .RunOnThread();

                    if (success)
                    {
                        _interventionMessagingService.OnCreateIntervention(this, newIntervention);
                        _userMessageManager.Notifier.ShowSnackbar(AppResources.InterventionCreated);

                        await GoToView();
                    }
                    else
                    {
                        await _userMessageManager.Dialog
                            .DisplayAlert(
                                AppResources.NewIntervention,
                                AppResources.NewInterventionFailed,
                                AppResources.Ok
                            );
                    }

                }
                finally
                {
                    IsActionRunning = false;
                }   
            }
        }

        /// <summary>
        /// Registers the handler first, then opens the add-appointment screen prefilled with the
        /// calendar date and its appointments; the intervention itself is saved only when the
        /// handler receives the new appointment.
        /// </summary>
        private async Task AddAppointmentFromSelectedDate(IIntervention newIntervention, bool isSmsNotificationEnabled, bool isSynchronizationEnabled)
        {
            BindAppointmentAdded(newIntervention, isSmsNotificationEnabled, isSynchronizationEnabled);
            IsActionRunning = true;
            
            try
            {
                await _navigationManager.ShowAddAppointmentForIntervention(
                    newIntervention,
                    null,
                    _calendarDate.Date,
                    _calendarDate.Appointments);
            }
            finally
            {
                IsActionRunning = false;
            }  
        }

        /// <summary>
        /// A left result carries the created appointment and triggers
        /// CreateInterventionWithAppointment; any other result shows an alert. After a failed save
        /// or a failed appointment the handler registers itself again with the same intervention
        /// and flags, but not after a successful save.
        /// </summary>
        private void BindAppointmentAdded(IIntervention   intervention, bool isSmsNotificationEnabled, bool isSynchronizationEnabled)
        {
            _appointmentMessagingService.BindAppointmentAdded(async (_, arg) =>
            {
                if (arg.IsLeft)
                {
                    var created = await CreateInterventionWithAppointment(intervention, arg.L, isSmsNotificationEnabled, isSynchronizationEnabled);
                    if (!created) 
                    {
                        BindAppointmentAdded(intervention, isSmsNotificationEnabled, isSynchronizationEnabled);    
                    }
                }
                else
                {
                    await _userMessageManager.Dialog
                        .DisplayAlert(
                            AppResources.NewAppointment,
                            AppResources.NewAppointmentFailed,
                            AppResources.Ok
                        );

                    BindAppointmentAdded(intervention, isSmsNotificationEnabled, isSynchronizationEnabled);
                }

            });
        }

        /// <summary>
        /// Saves intervention and appointment together with NewPlan. The finally reports the action
        /// as finished through the action-in-progress messages and clears IsActionRunning whatever
        /// the outcome, including an exception. Returns true only after GoToView has completed.
        /// </summary>
        private async Task<bool> CreateInterventionWithAppointment(IIntervention intervention, IAppointment appointment, bool isSmsNotificationEnabled, bool isSynchronizationEnabled)
        {
            try
            {
                var success = await _interventionService
                    .NewPlan(intervention, appointment, isSmsNotificationEnabled, isSynchronizationEnabled)
                    .RunOnThread();

                if (success)
                {
                    _interventionMessagingService.OnCreateIntervention(this, intervention);
                    _userMessageManager.Notifier.ShowSnackbar(AppResources.InterventionCreated);

                    await GoToView();
                    return true;
                }

                await _userMessageManager.Dialog
                    .DisplayAlert(
                        AppResources.NewIntervention,
                        AppResources.NewInterventionFailed,
                        AppResources.Ok
                    );
                return false;
            }
            finally
            {
                _actionInProgressMessagingService.OnAction(this, false);
                IsActionRunning = false;
            }
        }

        /// <summary>
        /// Creates an appointment for the connected user from the current time and saves it with
        /// the intervention through NewStart; returns false without an alert when no user is
        /// connected.
        /// </summary>
        private async Task<bool> CreateInterventionWithAppointmentStarted(IIntervention intervention, bool isSmsNotificationEnabled, bool isSynchronizationEnabled)
        {
            try
            {
                var connectedUser = await _userService
                    .GetConnectedUser()
                    .RunOnThread();

                if (connectedUser.IsLeft)
                {
                    return false;
                }

                // The appointment lasts two hours from now: a start at 14:30 gives an end at
                // 16:30, with status Planned, fixed-hour scheduling and no starting point
                // specified.
                var startDateTime = DateTime.Now;
                var appointment = new AppointmentModel(
                    Guid.NewGuid(),
                    intervention.Id,
                    connectedUser.R.Id,
                    startDateTime,
                    startDateTime.AddHours(2),
                    null,
                    null,
                    AppointmentStatusEnum.Planned,
                    AppointmentScheduleTypeEnum.FixedHour,
                    AppointmentStartingPointEnum.NotSpecified,
                    null,
                    null
                );
                
                var success = await _interventionService
                    .NewStart(intervention, appointment, isSmsNotificationEnabled, isSynchronizationEnabled)
                    .RunOnThread();

                if (success)
                {
                    _interventionMessagingService.OnCreateIntervention(this, intervention);
                    _userMessageManager.Notifier.ShowSnackbar(AppResources.InterventionCreated);

                    await GoToView();
                    return true;
                }

                await _userMessageManager.Dialog
                    .DisplayAlert(
                        AppResources.NewIntervention,
                        AppResources.NewInterventionFailed,
                        AppResources.Ok
                    );
                return false;
            }
            finally
            {
                _actionInProgressMessagingService.OnAction(this, false);
                IsActionRunning = false;
            }
        }
        
        /// <summary>
        /// Runs the callback given to Initialize when there is one; otherwise returns to the
        /// previous planning view.
        /// </summary>
        private async Task GoToView()
        {
            if (_callbackGoToView == null)
            {
                await _navigationManager.ShowPrevious<IPlanningView>();
            }
            else
            {
                await _callbackGoToView();
            }
        }
        
        /// <summary>
        /// Buttons come in fixed order, start before schedule, each added only when its right is
        /// held; with neither right the array is empty.
        /// </summary>
        private string[] CreateButtonsActionForIntervention() =>
            new List<string>()
                .AppendIf(_authorizedActions.Contains(UserAuthorizedActionEnum.StartInterventionsMobile), AppResources.ActionStartAnAppointment)
                .AppendIf(_authorizedActions.Contains(UserAuthorizedActionEnum.ScheduleInterventionsMobile), AppResources.ActionScheduleAppointment)
                .ToArray();
            
        /// <summary>
        /// Fills the date placeholders in the configured prefix, then appends the number
        /// left-padded with zeros to the minimum width. With prefix "INT{mois}-" in month 3,
        /// minimum 5 and number 42 the result is "INT03-00042". Longer numbers are not cut: 123456
        /// with minimum 5 stays "123456".
        /// </summary>
        private string BuildDisplayId(IPlanningSettings planningSettings, int displayId)
        {
            // The time is read once so every placeholder describes the same moment.
            var now = DateTime.Now;
                
            var result = planningSettings.PrefixInterventionDisplayId;

            result = result.Replace("{annee_4}", now.ToString("yyyy"));
            result = result.Replace("{annee_2}", now.ToString("yy"));
            result = result.Replace("{mois}", now.ToString("MM"));
            result = result.Replace("{jour}",  now.ToString("dd"));
            // Week of year from the invariant calendar, weeks starting on Monday and the first
            // week being the first with at least four days in the new year, written with two
            // digits, so week 7 becomes "07".
            result = result.Replace("{semaine}",  CultureInfo.InvariantCulture.Calendar.GetWeekOfYear(now, CalendarWeekRule.FirstFourDayWeek, DayOfWeek.Monday).ToString("D2"));
            result += displayId.ToString().PadLeft(planningSettings.MinimumNumberInterventionDisplayId, '0');
            
            return result;
        }
    }
}
