/*
 * Drives the form for booking a time slot, either an appointment tied to an intervention or a free
 * event, and publishes the result through the appointment messaging service instead of saving it.
 * The view first calls InitializeForIntervention or InitializeForEvent; each loads the planning
 * hours and the connected user, sets default times, fills the assignable user list, and swaps
 * ValidateCommand to the matching validation method. Validation checks the date, period, planning
 * hours, selected user and overlaps with the day's existing tasks, in that order, stopping at the
 * first failure. IsActionRunning is the shared busy flag: it disables validation and drives the
 * button color.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Velvivio.Model.Appointment;
using Velvivio.Model.Appointment.Calendar;
using Velvivio.Model.Appointment.ScheduleType;
using Velvivio.Model.Appointment.StartingPoint;
using Velvivio.Model.Appointment.Status;
using Velvivio.Model.Intervention;
using Velvivio.Model.Settings;
using Velvivio.Model.User;
using Velvivio.Model.User.RoleType;
using Velvivio.Resource;
using Velvivio.Service.Settings;
using Velvivio.Service.User;
using Velvivio.Toolkit;
using Velvivio.Toolkit.Command;
using Velvivio.Toolkit.Extensions;
using Velvivio.Toolkit.Helper;
using Velvivio.Toolkit.UserMessage;
using Velvivio.Toolkit.ViewModel;
using Velvivio.ViewModel.Messaging.ActionInProgress;
using Velvivio.ViewModel.Messaging.Appointment;
using Xamarin.Forms;

namespace Velvivio.ViewModel.Appointment
{
    public class AddAppointmentViewModel : ViewModelBase, IAddAppointmentViewModel
    {
        /// <summary>
        /// Length added to the start time to produce the default end time, e.g. a 09:00 start gives
        /// a 10:00 end.
        /// </summary>
        private static readonly TimeSpan DefaultIntervalTime = TimeSpan.FromHours(1);
        /// <summary>
        /// Key under which the busy-state handler is registered with the action-in-progress
        /// messaging service.
        /// </summary>
        private static readonly object Subscriber = new object();
        
        private readonly IUserMessageManager _userMessageManager;
        private readonly IUserService _userService;
        private readonly ISettingsService _settingsService;
        private readonly IAppointmentMessagingService _appointmentMessagingService;

        /// <summary>
        /// Planning bounds in whole hours; these defaults apply only until SetDefaultTime
        /// overwrites them from the planning settings.
        /// </summary>
        private int _startHourPlanning = 7;
        private int _endHourPlanning = 21;
        private TimeSpan _startTime;
        private TimeSpan _endTime;
        /// <summary>
        /// Set when the end time comes through the EndTime setter, so later start changes keep that
        /// end time while it still lies after the start.
        /// </summary>
        private bool _endTimeUpdatedManually;
        private DateTime _startDate = DateTime.Now;
        private string _interventionName = string.Empty;
        private string _interventionDate = string.Empty;
        private string _interventionTime = string.Empty;
        private bool _isSummaryInterventionVisible;
        private IList<IUser> _users = new List<IUser>();
        private int _userSelectedIndex;
        private bool _isValidateEnabled;
        private bool _isActionRunning;
        private string _viewTitle;
        private IIntervention _intervention;
        /// <summary>
        /// Tasks already booked on the selected date; CheckIfUserAvailable checks the chosen user's
        /// entries in it for overlaps.
        /// </summary>
        private IList<CalendarScheduledTask> _appointments;
        private IAsyncCommand _validateCommand;

        public AddAppointmentViewModel(IUserService userService, IUserMessageManager userMessageManager, ISettingsService settingsService,
            IActionInProgressMessagingService actionInProgressMessagingService,
            IAppointmentMessagingService appointmentMessagingService)
        {
            _userMessageManager = userMessageManager;
            _userService = userService;
            _settingsService = settingsService;
            _appointmentMessagingService = appointmentMessagingService;
            // No-op placeholder so the binding has a command before an Initialize method installs
            // the real validation.
            ValidateCommand = new AsyncCommand(() => Task.CompletedTask);
            IsActionRunning = false;
            actionInProgressMessagingService.BindAction(Subscriber, (_, arg) => IsActionRunning = arg);
        }

        public bool IsActionRunning
        {
            get => _isActionRunning;
            set
            {
                _isActionRunning = value;
                RaisePropertyChanged(nameof(IsActionRunning));
                // Validation is disabled while any action runs; setting IsValidateEnabled also
                // refreshes ButtonValidateColor.
                IsValidateEnabled = !value;
            }
        }
        
        public TimeSpan StartTime
        {
            get => _startTime;
            set
            {
                if (_startTime == value)
                    return;

                _startTime = value;
                RaisePropertyChanged();
                
                // Skips the automatic end time when the start is 23:00 or later, since adding an
                // hour would reach 24:00, or when the user has set an end time that is still after
                // the new start.
                if (value.Hours >= 23 || _endTimeUpdatedManually && value.CompareTo(_endTime) < 0)
                    return;

                // Writes the field rather than EndTime so the automatic value is not flagged as
                // manual. Example: end set by hand to 12:00, then start moved to 13:00; 13:00 is
                // not before 12:00, so the end resets to 14:00 and the flag clears.
                _endTimeUpdatedManually = false;
                _endTime = value.Add(DefaultIntervalTime);
                RaisePropertyChanged(nameof(EndTime));
            }
        }

        public TimeSpan EndTime
        {
            get => _endTime;
            set
            {
                if (_endTime == value)
                    return;
                
                _endTime = value;
                // Any change through this setter, including one pushed by the view binding, counts
                // as a manual end time for StartTime.
                _endTimeUpdatedManually = true;
                RaisePropertyChanged();
            }
        }

        public DateTime StartDate
        {
            get => _startDate;
            set
            {
                _startDate = value;
                RaisePropertyChanged();
            }
        }

        public string InterventionName
        {
            get => _interventionName;
            private set
            {
                _interventionName = value;
                RaisePropertyChanged();
            }
        }
        
        public string InterventionDate
        {
            get => _interventionDate;
            private set
            {
                _interventionDate = value;
                RaisePropertyChanged();
            }
        }
        
        public string InterventionTime
        {
            get => _interventionTime;
            private set
            {
                _interventionTime = value;
                RaisePropertyChanged();
            }
        }

        public IAsyncCommand ValidateCommand
        {
            get => _validateCommand;
            private set
            {
                _validateCommand = value;
                RaisePropertyChanged();
            }
        }

        public IList<IUser> Users
        {
            get => _users;
            private set
            {
                _users = value;
                RaisePropertyChanged();
            }
        }

        public int UserSelectedIndex
        {
            get => _userSelectedIndex;
            set
            {
                _userSelectedIndex = value;
                RaisePropertyChanged();
            }
        }

        public bool IsSummaryInterventionVisible
        {
            get => _isSummaryInterventionVisible;
            private set
            {
                _isSummaryInterventionVisible = value;
                RaisePropertyChanged();
            }
        }

        public bool IsValidateEnabled
        {
            get => _isValidateEnabled;
            set
            {
                _isValidateEnabled = value; 
                RaisePropertyChanged();
                RaisePropertyChanged(nameof(ButtonValidateColor));
            }
        }
        
        public string ViewTitle
        {
            get => _viewTitle;
            private set
            {
                _viewTitle = value;
                RaisePropertyChanged();
            }
        }
        
        public Color ButtonValidateColor
        {
            get
            {
                // Disabled color depends on the platform through DeviceHelper.OnPlatform; the
                // enabled color is fixed.
                if (!IsValidateEnabled)
                    return DeviceHelper.OnPlatform(Color.FromHex("8ABEDF"), Color.FromHex("1C84C6"));

                return Color.FromHex("1C84C6");
            }
        }
        
        public async Task<bool> InitializeForIntervention(IIntervention intervention,
            IAppointment appointmentToUpdate,
            DateTime selectedDate,
            IList<CalendarScheduledTask> appointmentsAlreadyExistForSelectedDate)
        {
            // Busy for the whole load; the finally block clears it on every exit, including
            // failures and exceptions.
            IsActionRunning = true;

            try
            {
                _intervention = intervention;
                _appointments = appointmentsAlreadyExistForSelectedDate;
                ViewTitle = AppResources.NewAppointment;
                // Binds the validate button to the intervention path, which publishes a full
                // appointment model.
                ValidateCommand = new AsyncCommand(ValidateForIntervention);
                // Set before any await so the view shows the chosen date even if loading fails
                // later.
                StartDate = selectedDate;
                
                // The summary block appears only when an existing, non-empty appointment is passed
                // in; otherwise its texts are cleared so nothing from an earlier use remains.
                if (appointmentToUpdate == null || appointmentToUpdate.IsEmpty)
                {
                    IsSummaryInterventionVisible = false;
                    InterventionName = string.Empty;
                    InterventionDate = string.Empty;
                    InterventionTime = string.Empty;
                }
                else
                {
                    IsSummaryInterventionVisible = true;
                    InterventionName = _intervention.Customer.ReadableName;
                    InterventionDate =
                        string.Format(AppResources.InterventionSummaryDate,
                            appointmentToUpdate.StartDateTime.ToString("dd/MM/yyyy"));
                    InterventionTime =
                        string.Format(AppResources.InterventionSummaryTime,
                            appointmentToUpdate.StartDateTime.ToString("HH:mm"),
                            appointmentToUpdate.EndDateTime.ToString("HH:mm"));
                }
                
                // The Left case of these results carries a message that is shown in an alert
                // before returning false.
                var settings = await _settingsService.GetPlanning().RunOnThread();

                if (settings.IsLeft)
                {
                    await _userMessageManager.Dialog.DisplayAlert(AppResources.NewAppointment,
                            settings.L,
                            AppResources.Ok);

                    return false;
                }                

                var connectedUser = await _userService.GetConnectedUser().RunOnThread();

                if (connectedUser.IsLeft)
                {
                    await _userMessageManager.Dialog.DisplayAlert(AppResources.NewAppointment, 
                        connectedUser.L, AppResources.Ok);

                    return false;
                }
                
                // Applied only after both lookups succeed, so the planning bounds used by
                // validation come from the loaded settings.
                SetDefaultTime(settings.R);

                var users = await _userService.GetUsers().RunOnThread();

                // Repairmen may only book for themselves, and only if
                // assignable; otherwise the list is empty and validation will refuse the booking.
                if(connectedUser.R.Role.OneOf(new[] { UserRoleTypeEnum.Repairman }))
                {
                    if (connectedUser.R.IsAssignableToInterventions)
                    {
                        Users = new List<IUser>
                        {
                            connectedUser.R
                        };
                    }
                    else
                    {
                        Users = new List<IUser>();
                    }
                }
                else
                {
                    // Other roles see every activated, assignable assistant or repairman,
                    // sorted by full name.
                    Users = users.Where(x => x.IsActivated && x.IsAssignableToInterventions &&
                                             x.Role.OneOf(new[] { UserRoleTypeEnum.Assistant, UserRoleTypeEnum.Repairman }))
                        .OrderBy(x => x.Fullname)
                        .ToList();
                }
                // Preselects the connected user when present in the list; otherwise
                // UserSelectedIndex keeps its previous value, 0 for a new instance.
                var connectedUserInList = Users.FirstOrDefault(x => x.Id == connectedUser.R.Id);
                
                if (connectedUserInList != null)
                {
                    UserSelectedIndex = Users.IndexOf(connectedUserInList);
                }

                return true;
            }
            catch
            {
                // Any exception during loading is reported to the caller only as false, with no
                // alert.
                return false;
            }
            finally
            {
                IsActionRunning = false;
            }
        }

        /// <summary>
        /// Same load sequence as InitializeForIntervention, but for a free event: the summary is
        /// always hidden and user eligibility is based on IsAssignableToEvents instead of
        /// IsAssignableToInterventions.
        /// </summary>
        public async Task<bool> InitializeForEvent(DateTime selectedDate,
            IList<CalendarScheduledTask> appointmentsAlreadyExistForSelectedDate)
        {
            IsActionRunning = true;

            try
            {
                // Cleared because the event path never uses an intervention.
                _intervention = null;
                _appointments = appointmentsAlreadyExistForSelectedDate;
                ViewTitle = AppResources.NewEvent;
                // Binds the validate button to the event path, which publishes only user and
                // period.
                ValidateCommand = new AsyncCommand(ValidateForEvent);
                StartDate = selectedDate;
                IsSummaryInterventionVisible = false;
                InterventionName = string.Empty;
                InterventionDate = string.Empty;
                InterventionTime = string.Empty;
                
                var settings = await _settingsService.GetPlanning().RunOnThread();

                if (settings.IsLeft)
                {
                    await _userMessageManager.Dialog.DisplayAlert(AppResources.NewAppointment,
                        settings.L,
                        AppResources.Ok);

                    return false;
                }                

                var connectedUser = await _userService.GetConnectedUser().RunOnThread();

                if (connectedUser.IsLeft)
                {
                    await _userMessageManager.Dialog.DisplayAlert(AppResources.NewAppointment, 
                        connectedUser.L, AppResources.Ok);
                    
                    return false;
                }
                
                SetDefaultTime(settings.R);

                var users = await _userService.GetUsers().RunOnThread();
                
                if(connectedUser.R.Role.OneOf(new[] { UserRoleTypeEnum.Repairman }))
                {
                    if (connectedUser.R.IsAssignableToEvents)
                    {
                        Users = new List<IUser>
                        {
                            connectedUser.R
                        };
                    }
                    else
                    {
                        Users = new List<IUser>();
                    }
                }
                else
                {
                    // Non-repairman roles see every activated assistant or repairman assignable to
                    // events, sorted by full name.
                    Users = users.Where(x => x.IsActivated && x.IsAssignableToEvents &&
                                             x.Role.OneOf(new[] { UserRoleTypeEnum.Assistant, UserRoleTypeEnum.Repairman }))
                        .OrderBy(x => x.Fullname)
                        .ToList();
                }

                var userIndex = Users.FirstOrDefault(x => x.Id == connectedUser.R.Id);
                
                if (userIndex != null)
                {
                    UserSelectedIndex = Users.IndexOf(userIndex);
                }

                return true;
            }
            catch
            {
                return false;
            }
            finally
            {
                IsActionRunning = false;
            }
        }

        /// <summary>
        /// Runs the checks from cheapest to the one that needs user confirmation; each failure
        /// shows an alert, clears the busy flag and returns without publishing.
        /// </summary>
        private async Task ValidateForIntervention()
        {
            IsActionRunning = true;

            // Both instants use the selected date with the chosen hours and minutes and zero
            // seconds, so the period never crosses midnight.
            var startDateTime =
                new DateTime(_startDate.Year, _startDate.Month, _startDate.Day, _startTime.Hours,
                    _startTime.Minutes, 0);
            var endDateTime = new DateTime(_startDate.Year, _startDate.Month, _startDate.Day, _endTime.Hours,
                _endTime.Minutes, 0);

            // Rejects a start already in the past at the moment of validation.
            if (startDateTime < DateTime.Now)
            {
                await _userMessageManager.Dialog.DisplayAlert(AppResources.NewAppointment,
                    AppResources.StartDateAppointmentInvalid, AppResources.Ok);
                IsActionRunning = false;
                return;
            }

            // Equal start and end counts as invalid, so a period needs a positive length.
            if (startDateTime.CompareTo(endDateTime) >= 0)
            {
                await _userMessageManager.Dialog.DisplayAlert(AppResources.NewAppointment,
                    AppResources.PeriodAppointmentInvalid, AppResources.Ok);
                IsActionRunning = false;
                return;
            }
            
            // Only whole hours are compared: with bounds 7 and 21, a 21:45 end passes because its
            // hour is 21, while a 22:00 end or a 06:59 start fails.
            if(_startTime.Hours < _startHourPlanning || _endTime.Hours > _endHourPlanning)
            {
                await _userMessageManager.Dialog.DisplayAlert(AppResources.NewAppointment,
                    AppResources.HoursMustBeIncludedInSchedule, AppResources.Ok);
                IsActionRunning = false;
                return;
            }
            
            // Guards the Users indexing below: an empty list, as for a repairman who is not
            // assignable, or an index outside 0..Count-1 is refused.
            if (UserSelectedIndex < 0 || Users.Count < UserSelectedIndex + 1 || Users.Count <= 0)
            {
                await _userMessageManager.Dialog.DisplayAlert(AppResources.NewAppointment,
                    AppResources.RepairmanAppointmentInvalid,
                    AppResources.Ok);
                IsActionRunning = false;
                return;
            }
            
            // An overlap alone does not block: the Yes/No dialog lets the user book anyway, and
            // only No stops here.
            if (!CheckIfUserAvailable(startDateTime,endDateTime) &&
                !await _userMessageManager.Dialog.DisplayAlert(AppResources.NewAppointment,
                    AppResources.CollaboratorAppointmentUnavailable,
                    AppResources.Yes, AppResources.No))
            {
                IsActionRunning = false;
                return;
            }

            var userId = Users[UserSelectedIndex].Id;
            // New appointment with a fresh id, Planned status, a fixed-hour schedule and no
            // specified starting point; the null arguments are left unset.
            var appt = new AppointmentModel(Guid.NewGuid(),
                _intervention.Id,
                userId,
                startDateTime,
                endDateTime,
                null,
                null,
                AppointmentStatusEnum.Planned,
                AppointmentScheduleTypeEnum.FixedHour,
                AppointmentStartingPointEnum.NotSpecified,
                null,
                null);

            // Left side of the Either carries the full appointment; subscribers receive it rather
            // than this class saving it.
            _appointmentMessagingService.OnAppointmentAdded(this,
                Either.Left<IAppointment, (Guid UserId, DateTime StartDateTime, DateTime EndDateTime)>(appt));
        }
        
        /// <summary>
        /// Same validation sequence as ValidateForIntervention, with NewEvent as alert title; on
        /// success it publishes only the user id and period.
        /// </summary>
        private async Task ValidateForEvent()
        {
            IsActionRunning = true;

            var startDateTime =
                new DateTime(_startDate.Year, _startDate.Month, _startDate.Day, _startTime.Hours,
                    _startTime.Minutes, 0);
            var endDateTime = new DateTime(_startDate.Year, _startDate.Month, _startDate.Day, _endTime.Hours,
                _endTime.Minutes, 0);

            if (startDateTime < DateTime.Now)
            {
                await _userMessageManager.Dialog.DisplayAlert(AppResources.NewEvent,
                    AppResources.StartDateAppointmentInvalid, AppResources.Ok);
                IsActionRunning = false;
                return;
            }

            if (startDateTime.CompareTo(endDateTime) >= 0)
            {
                await _userMessageManager.Dialog.DisplayAlert(AppResources.NewEvent,
                    AppResources.PeriodAppointmentInvalid, AppResources.Ok);
                IsActionRunning = false;
                return;
            }
            
            if(_startTime.Hours < _startHourPlanning || _endTime.Hours > _endHourPlanning)
            {
                await _userMessageManager.Dialog.DisplayAlert(AppResources.NewEvent,
                    AppResources.HoursMustBeIncludedInSchedule, AppResources.Ok);
                IsActionRunning = false;
                return;
            }
            
            if (UserSelectedIndex < 0 || Users.Count < UserSelectedIndex + 1 || Users.Count <= 0)
            {
                await _userMessageManager.Dialog.DisplayAlert(AppResources.NewEvent,
                    AppResources.RepairmanAppointmentInvalid,
                    AppResources.Ok);
                IsActionRunning = false;
                return;
            }
            
            if (!CheckIfUserAvailable(startDateTime,endDateTime) &&
                !await _userMessageManager.Dialog.DisplayAlert(AppResources.NewEvent,
                    AppResources.CollaboratorAppointmentUnavailable,
                    AppResources.Yes, AppResources.No))
            {
                IsActionRunning = false;
                return;
            }

            var userId = Users[UserSelectedIndex].Id;

            // Right side of the Either carries the raw user and period, since an event has no
            // intervention to attach to.
            _appointmentMessagingService.OnAppointmentAdded(this,
                Either.Right<IAppointment, (Guid UserId, DateTime StartDateTime, DateTime EndDateTime)>(
                    (userId, startDateTime, endDateTime)));
        }

        /// <summary>
        /// Picks the start of the next hour, clamped so the default slot fits the planning bounds;
        /// setting StartTime also sets the end one hour later unless the end was set by hand and
        /// still follows the start.
        /// </summary>
        private void SetDefaultTime(IPlanningSettings settings)
        {
            _startHourPlanning = settings.StartHour;
            _endHourPlanning = settings.EndHour;
            var nextHour = DateTime.Now.Hour + 1;

            // Example with bounds 7 to 21: at 05:40 the next hour is 6, below 7, so the start is
            // 07:00.
            if (nextHour < _startHourPlanning)
            {
                StartTime = TimeSpan.FromHours(_startHourPlanning);
                return;
            }
            
            // At 20:10 the next hour is 21 and 21 + 1 exceeds 21, so the start falls back to 20:00
            // to leave room for the one-hour default before the end bound.
            if (nextHour + 1 > _endHourPlanning)
            {
                StartTime = TimeSpan.FromHours(_endHourPlanning - 1);
                return;
            }
            
            // At 14:25 the start becomes 15:00 and the end 16:00.
            StartTime = TimeSpan.FromHours(nextHour);
        }

        /// <summary>
        /// True when none of the day's tasks for the selected user conflict with the period; an
        /// empty task list means available. Callers must have checked UserSelectedIndex first,
        /// since it indexes Users directly.
        /// </summary>
        private bool CheckIfUserAvailable(DateTime startDateTime, DateTime endDateTime)
        {
            return !_appointments.Where(x => x.UserId == Users[UserSelectedIndex].Id)
                .Where(x => x.IsPeriodIsNotAvailable(startDateTime,endDateTime))
                .Any();
        }
    }
}
