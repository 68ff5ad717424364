/*
 * Backs a calendar screen. It loads scheduled tasks from the calendar appointment service by month
 * or by week, caches them, lists the selected day's items in month view, and drives date
 * navigation, view switching and the add button. One of the three Initialize methods must run
 * first. Each one sets the mode (plain calendar, scheduling an intervention, or scheduling an
 * event), clears the caches and reads the connected user's rights and the planning settings.
 * LoadDataMonth, LoadDataMonths and LoadDataWeek then fetch only periods not yet recorded, drop
 * the appointments the mode says to hide, merge the rest into one list keyed by ScheduledTaskId
 * and move SelectedDate. Busy and permission flags gate the commands, and the add command
 * dispatches on the mode chosen at initialization.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using Velvivio.Model.Appointment;
using Velvivio.Model.Appointment.Calendar;
using Velvivio.Model.Customer;
using Velvivio.Model.EventArgs;
using Velvivio.Model.Intervention;
using Velvivio.Model.Settings;
using Velvivio.Model.User;
using Velvivio.Model.User.AuthorizedAction;
using Velvivio.Resource;
using Velvivio.Service.Appointment;
using Velvivio.Service.Settings;
using Velvivio.Service.User;
using Velvivio.Toolkit;
using Velvivio.Toolkit.ActionSheet;
using Velvivio.Toolkit.AppSettings;
using Velvivio.Toolkit.Command;
using Velvivio.Toolkit.Extensions;
using Velvivio.Toolkit.UserMessage;
using Velvivio.Toolkit.ViewModel;
using Velvivio.ViewModel.Navigation;
using MoreLinq;
using Telerik.XamarinForms.Input;
using Xamarin.Forms;
using DateChangedEventArgs = Xamarin.Forms.DateChangedEventArgs;

namespace Velvivio.ViewModel.Appointment
{
    public class AppointmentViewModel : ViewModelBase, IAppointmentViewModel
    {
        /// <summary>
        /// Raised after each load that actually fetches, carrying the whole accumulated appointment
        /// list rather than only the newly fetched period.
        /// </summary>
        public event EventHandler<CalendarScheduledTasksEventArgs> CalendarScheduledTasksChanged;
        /// <summary>
        /// Raised only when SelectedDate is assigned the value it already holds, with that date as
        /// both old and new date; a changed date is signalled through property change notifications
        /// instead.
        /// </summary>
        public event EventHandler<DateChangedEventArgs> SelectedDateChanged;
        /// <summary>
        /// Raised by GoToTodayCommand right after SelectedDate is moved to today.
        /// </summary>
        public event EventHandler<EventArgs> GoToTimeNow;

        private readonly ICalendarAppointmentService _calendarAppointmentService;
        private readonly INavigationManager _navigationManager;
        private readonly IUserMessageManager _userMessageManager;
        private readonly ISettingsService _settingsService;
        private readonly IUserService _userService;

        /// <summary>
        /// Standard .NET format strings: "D" is the culture's long date pattern and "Y" its
        /// year-month pattern. FormatDate carries one of them to the view, and the year-month one
        /// is used only for Agenda.
        /// </summary>
        private const string LONG_DATE_FORMAT = "D";
        private const string YEAR_MONTH_FORMAT = "Y";

        private bool _isActionRunning;
        private bool _canSwitchView;
        private bool _isButtonEnabled;
        private bool _canShowCustomers;
        private bool _canCreateIntervention;
        private bool _canScheduleIntervention;
        private bool _canCreateEvent;

        private TimeSpan _timelineInterval;
        private TimeSpan _dayStartTime;
        private TimeSpan _dayEndTime;
        private string _weekNumberDisplayMode;
        private CalendarViewMode _viewMode;
        /// <summary>
        /// When false in intervention mode, loads remove the intervention's current appointment
        /// from each batch, and ShowAddAppointment leaves out every appointment linked to the
        /// intervention.
        /// </summary>
        private bool _showCurrentIntervention;
        /// <summary>
        /// When false and an appointment to update was given, that appointment's calendar entry is
        /// removed from each loaded batch.
        /// </summary>
        private bool _showAppointmentIsInParameter;
        private string _floatingButtonIcon;

        private string _formatDate;
        private DateTime? _selectedDate;
        /// <summary>
        /// Accumulates everything loaded since the last initialization, one entry per
        /// ScheduledTaskId; month and week loads share it.
        /// </summary>
        private IList<CalendarScheduledTask> _appointments;
        /// <summary>
        /// Set by whichever Initialize method ran, and read by AddAppointmentCommandAsync and
        /// ShowAddAppointment.
        /// </summary>
        private ScheduledTaskTypeEnum _scheduledTaskType;
        private IIntervention _intervention;
        private Model.Appointment.IAppointment _appointmentToUpdate;

        /// <summary>
        /// Keys of periods already requested, in the forms "year-week" and "year-month" with
        /// unpadded numbers. A key is added before its fetch completes, so a later request for the
        /// same period returns early. _fetchedMonths is only created in InternalInitialize, so an
        /// Initialize method must run before LoadDataMonth or LoadDataMonths.
        /// </summary>
        private List<string> _fetchedWeeks;
        private List<string> _fetchedMonths;

        public AppointmentViewModel(
            ICalendarAppointmentService calendarAppointmentService,
            IUserMessageManager userMessageManager,
            INavigationManager navigationManager,
            ISettingsService settingsService,
            IUserService userService)
        {
            _calendarAppointmentService = calendarAppointmentService;
            _navigationManager = navigationManager;
            _userMessageManager = userMessageManager;
            _settingsService = settingsService;
            _userService = userService;

            _scheduledTaskType = ScheduledTaskTypeEnum.NotSpecified;
            _appointments = new List<CalendarScheduledTask>();
            _fetchedWeeks = new List<string>();

            // Its CanExecute depends on IsButtonEnabled and the four permission flags. All of
            // these stay false until InternalInitialize and the load methods set them, so the
            // button starts disabled.
            AddAppointmentCommand = new AsyncCommand(AddAppointmentCommandAsync, AppointmentExecuteCondition);

            // Chooses the initial view from the platform and the stored setting; see
            // SetDefaultView.
            SetDefaultView();

            // Only the fr-FR UI culture gets an explicit 24-hour "HH:mm" format; any other culture
            // leaves the property null.
            AppointmentItemTimeFormat = CultureInfo.CurrentUICulture.Name == "fr-FR" ? "HH:mm" : default;
            DisplayPreviousDateCommand = new Command(PreviousDate, EnableCondition);
            DisplayNextDateCommand = new Command(NextDate, EnableCondition);
            // Selecting today also raises GoToTimeNow. If today was already selected, the
            // SelectedDate setter raises SelectedDateChanged instead of a property change.
            GoToTodayCommand = new Command(
                () =>
                {
                    SelectedDate = DateTime.Today;
                    GoToTimeNow?.Invoke(this, new EventArgs());
                },
                EnableCondition);
            SwitchViewModeCommand = new Command(SwitchViewMode, EnableViewExecuteCondition);

            // Assigned last so that the setter's ChangeCanExecute calls reach the four navigation
            // commands created just above.
            IsActionRunning = false;
        }

        /// <summary>
        /// Busy flag set around initialization and loads. While it is true, the previous, next,
        /// today and switch-view commands cannot run. It does not gate AddAppointmentCommand; loads
        /// disable that command through IsButtonEnabled.
        /// </summary>
        public bool IsActionRunning
        {
            get => _isActionRunning;
            set
            {
                _isActionRunning = value;
                RaisePropertyChanged(nameof(IsActionRunning));

                DisplayPreviousDateCommand?.ChangeCanExecute();
                DisplayNextDateCommand?.ChangeCanExecute();
                GoToTodayCommand?.ChangeCanExecute();
                SwitchViewModeCommand?.ChangeCanExecute();
            }
        }

        /// <summary>
        /// Set to false by InternalInitialize in both scheduling modes, which keeps the calendar on
        /// CompactDay because EnableViewExecuteCondition needs it.
        /// </summary>
        public bool CanSwitchView
        {
            get => _canSwitchView;
            private set
            {
                _canSwitchView = value;
                RaisePropertyChanged(nameof(CanSwitchView));

                SwitchViewModeCommand?.ChangeCanExecute();
            }
        }

        /// <summary>
        /// Cleared for the duration of each fetch and set again in that fetch's finally block;
        /// AppointmentExecuteCondition also requires it.
        /// </summary>
        public bool IsButtonEnabled
        {
            get => _isButtonEnabled;
            set
            {
                _isButtonEnabled = value;
                RaisePropertyChanged(nameof(IsButtonEnabled));

                AddAppointmentCommand?.ChangeCanExecute();
            }
        }

        /// <summary>
        /// Each permission setter refreshes AddAppointmentCommand, because
        /// AppointmentExecuteCondition reads all four flags.
        /// </summary>
        public bool CanShowCustomers
        {
            get => _canShowCustomers;
            set
            {
                _canShowCustomers = value;
                RaisePropertyChanged(nameof(CanShowCustomers));

                AddAppointmentCommand?.ChangeCanExecute();
            }
        }

        public bool CanCreateIntervention
        {
            get => _canCreateIntervention;
            set
            {
                _canCreateIntervention = value;
                RaisePropertyChanged(nameof(CanCreateIntervention));

                AddAppointmentCommand?.ChangeCanExecute();
            }
        }

        public bool CanScheduleIntervention
        {
            get => _canScheduleIntervention;
            set
            {
                _canScheduleIntervention = value;
                RaisePropertyChanged(nameof(CanScheduleIntervention));

                AddAppointmentCommand?.ChangeCanExecute();
            }
        }

        public bool CanCreateEvent
        {
            get => _canCreateEvent;
            set
            {
                _canCreateEvent = value;
                RaisePropertyChanged(nameof(CanCreateEvent));

                AddAppointmentCommand?.ChangeCanExecute();
            }
        }

        public TimeSpan TimelineInterval
        {
            get => _timelineInterval;
            set
            {
                _timelineInterval = value;
                RaisePropertyChanged(nameof(TimelineInterval));
            }
        }

        public TimeSpan DayStartTime
        {
            get => _dayStartTime;
            set
            {
                _dayStartTime = value;
                RaisePropertyChanged(nameof(DayStartTime));
            }
        }

        public TimeSpan DayEndTime
        {
            get => _dayEndTime;
            set
            {
                _dayEndTime = value;
                RaisePropertyChanged(nameof(DayEndTime));
            }
        }

        /// <summary>
        /// Filled from the planning setting's DisplayWeekend flag as "Show" or "Hide", or set to
        /// "Hide" when the settings could not be read.
        /// </summary>
        public string WeekNumbersDisplayMode
        {
            get => _weekNumberDisplayMode;
            set
            {
                _weekNumberDisplayMode = value;
                RaisePropertyChanged(nameof(WeekNumbersDisplayMode));
            }
        }

        /// <summary>
        /// Ignores an unchanged value. Otherwise it also notifies IsMonthView and Appointments,
        /// because the day list is only produced in Month view.
        /// </summary>
        public CalendarViewMode ViewMode
        {
            get => _viewMode;
            set
            {
                if (_viewMode == value)
                {
                    return;
                }

                _viewMode = value;
                RaisePropertyChanged(nameof(ViewMode));
                RaisePropertyChanged(nameof(IsMonthView));
                RaisePropertyChanged(nameof(Appointments));
            }
        }

        public bool IsMonthView => _viewMode == CalendarViewMode.Month;

        public string FloatingButtonIcon
        {
            get => _floatingButtonIcon;
            private set
            {
                _floatingButtonIcon = value;
                RaisePropertyChanged(nameof(FloatingButtonIcon));
            }
        }

        public string FormatDate
        {
            get => _formatDate;
            set
            {
                _formatDate = value;
                RaisePropertyChanged(nameof(FormatDate));
            }
        }

        /// <summary>
        /// A null value is ignored, so navigation that yields null leaves the selection unchanged.
        /// Assigning the current date raises SelectedDateChanged; a new date is stored and
        /// Appointments is notified so it is re-read.
        /// </summary>
        public DateTime? SelectedDate
        {
            get => _selectedDate;
            set
            {
                if (!value.HasValue)
                {
                    return;
                }

                if (_selectedDate == value)
                {
                    SelectedDateChanged?.Invoke(this, new Xamarin.Forms.DateChangedEventArgs(value.Value, value.Value));
                }
                else
                {
                    _selectedDate = value;
                    RaisePropertyChanged(nameof(SelectedDate));
                    RaisePropertyChanged(nameof(Appointments));
                }
            }
        }

        /// <summary>
        /// Rebuilt on each read. It is empty outside Month view or when no date is selected.
        /// Otherwise it holds the cached appointments whose start falls between the selected day's
        /// midnight and its end of day, ordered by start and wrapped as thumbnails. Items that are
        /// neither intervention nor event appointments map to null and are filtered out.
        /// </summary>
        public IList<AppointmentThumbnailViewModel> Appointments
        {
            get
            {
                if (!IsMonthView || !SelectedDate.HasValue)
                {
                    return new List<AppointmentThumbnailViewModel>();
                }

                var startDate = SelectedDate.Value.Date;
                var endDate = SelectedDate.Value.Date.EndOfDay();

                return _appointments
                    .Where(appt => appt.StartDate.IsIncluded(startDate, endDate))
                    .OrderBy(appt => appt.StartDate)
                    .Select(appt =>
                    {
                        switch (appt)
                        {
                            case CalendarInterventionAppointment interventionAppointment:
                                return new AppointmentThumbnailViewModel(interventionAppointment);
                            case CalendarEventAppointment eventAppointment:
                                return new AppointmentThumbnailViewModel(eventAppointment);
                            default:
                                return null;
                        }
                    })
                    .Where(appt => appt != null)
                    .ToList();
            }
        }

        public string AppointmentItemTimeFormat { get; private set; }

        public IAsyncCommand AddAppointmentCommand { get; }
        public ICommand DisplayPreviousDateCommand { get; }
        public ICommand DisplayNextDateCommand { get; }
        public ICommand GoToTodayCommand { get; }
        public ICommand SwitchViewModeCommand { get; }

        /// <summary>
        /// Plain calendar mode: no intervention and nothing hidden, and the add button offers to
        /// create an intervention or an event.
        /// </summary>
        public async Task Initialize()
        {
            // The busy flag is posted to the main thread, and the finally block posts the reset,
            // so the flag is cleared even when initialization throws.
            Device.BeginInvokeOnMainThread(() => IsActionRunning = true);

            try
            {
                _scheduledTaskType = ScheduledTaskTypeEnum.NotSpecified;
                _intervention = null;
                _appointmentToUpdate = null;
                _showCurrentIntervention = true;
                _showAppointmentIsInParameter = true;
                await InternalInitialize(false);
            }
            finally
            {
                Device.BeginInvokeOnMainThread(() => IsActionRunning = false);
            }
        }

        /// <summary>
        /// Scheduling mode for an intervention. The two flags decide which appointments the loads
        /// hide, and the add button opens the add-appointment screen for this intervention.
        /// </summary>
        public async Task InitializeForIntervention(
            IIntervention intervention,
            Model.Appointment.IAppointment appointmentToUpdate,
            bool showCurrentIntervention,
            bool showAppointmentIsInParameter)
        {
            Device.BeginInvokeOnMainThread(() => IsActionRunning = true);

            try
            {
                _scheduledTaskType = ScheduledTaskTypeEnum.Intervention;
                _intervention = intervention;
                _appointmentToUpdate = appointmentToUpdate;
                _showCurrentIntervention = showCurrentIntervention;
                _showAppointmentIsInParameter = showAppointmentIsInParameter;
                await InternalInitialize(true);
            }
            finally
            {
                Device.BeginInvokeOnMainThread(() => IsActionRunning = false);
            }
        }

        /// <summary>
        /// Event scheduling mode: nothing is hidden, and the add button opens the add-appointment
        /// screen for an event.
        /// </summary>
        public async Task InitializeForEvent()
        {
            Device.BeginInvokeOnMainThread(() => IsActionRunning = true);

            try
            {
                _scheduledTaskType = ScheduledTaskTypeEnum.Event;
                _intervention = null;
                _appointmentToUpdate = null;
                _showCurrentIntervention = false;
                _showAppointmentIsInParameter = false;
                await InternalInitialize(true);
            }
            finally
            {
                Device.BeginInvokeOnMainThread(() => IsActionRunning = false);
            }
        }

        /// <summary>
        /// Loads one calendar month, from its first day to the end of its last day, unless the
        /// month's key is already recorded; in both cases SelectedDate ends on date. Example: a
        /// date in month 3 of year Y uses the key "Y-3".
        /// </summary>
        public async Task LoadDataMonth(DateTime date)
        {
            var key = $"{date.Year}-{date.Month}";
            if (_fetchedMonths.Contains(key))
            {
                Device.BeginInvokeOnMainThread(() => SelectedDate = date);
                return;
            }

            Device.BeginInvokeOnMainThread(() =>
            {
                IsActionRunning = true;
                IsButtonEnabled = false;
            });
            // Recorded before the await, so another request for this month made in the meantime
            // takes the early return.
            _fetchedMonths.Add(key);

            try
            {
                var monthApppointments = await _calendarAppointmentService
                    .Get(date.FirstDayOfMonth(), date.LastDayOfMonth().EndOfDay())
                    .RunOnThread();

                // The intervention's current appointment is hidden only in intervention mode, with
                // showCurrentIntervention false and a non-empty current appointment. Only the
                // first matching intervention appointment is removed.
                if (!_showCurrentIntervention && _scheduledTaskType == ScheduledTaskTypeEnum.Intervention && _intervention != null)
                {
                    if (!_intervention.CurrentAppointment.IsEmpty)
                    {
                        // Remove current intervention appointment from the displayed appointments
                        var interventionAppointment = monthApppointments
                            .OfType<CalendarInterventionAppointment>()
                            .FirstOrDefault(x => x.ScheduledTaskId == _intervention.CurrentAppointment.Id);
                        if (interventionAppointment != null)
                        {
                            monthApppointments.Remove(interventionAppointment);
                        }
                    }
                }

                // This check does not depend on the mode. Whenever showAppointmentIsInParameter is
                // false and an appointment to update was given, its entry is dropped from this
                // batch.
                if (!_showAppointmentIsInParameter && _appointmentToUpdate != null)
                {
                    // Remove current intervention appointment from the displayed appointments
                    var interventionAppointment = monthApppointments
                        .OfType<CalendarInterventionAppointment>()
                        .FirstOrDefault(x => x.ScheduledTaskId == _appointmentToUpdate.Id);
                    if (interventionAppointment != null)
                    {
                        monthApppointments.Remove(interventionAppointment);
                    }
                }

                // MoreLinq DistinctBy keeps the first item per ScheduledTaskId, so an appointment
                // already in the cache wins over its freshly fetched copy.
                _appointments = _appointments
                    .Concat(monthApppointments)
                    .DistinctBy(a => a.ScheduledTaskId)
                    .ToList();

                Device.BeginInvokeOnMainThread(() => SelectedDate = date);

                // Notifies Appointments and raises CalendarScheduledTasksChanged with the whole
                // merged list.
                RaisePropertyChanged(nameof(Appointments));
                OnAppointmentsChanged();
            }
            finally
            {
                // Runs on failure too, so the busy flag and the add button are restored either
                // way.
                Device.BeginInvokeOnMainThread(() =>
                {
                    IsActionRunning = false;
                    IsButtonEnabled = true;
                });
            }
        }

        /// <summary>
        /// Loads the month of date together with the months before and after it, fetching only
        /// months not yet recorded. Each combination of missing months maps to one request that
        /// runs from the earliest to the latest missing month. When only the previous and next
        /// months are missing, the range still covers the current month between them, and the merge
        /// below removes the duplicates.
        /// </summary>
        public async Task LoadDataMonths(DateTime date)
        {
            // AddMonths clamps the day to the target month's length, e.g. the 31st of a 31-day
            // month moves to the 30th of a 30-day month; afterwards only the year and month are
            // used.
            var prevMonth = date.AddMonths(-1);
            var nextMonth = date.AddMonths(1);

            var prevKey = $"{prevMonth.Year}-{prevMonth.Month}";
            var currentKey = $"{date.Year}-{date.Month}";
            var nextKey = $"{nextMonth.Year}-{nextMonth.Month}";

            var fetchMonthPrev = false;
            var fetchMonthCurrent = false;
            var fetchMonthNext = false;

            // All missing keys are recorded before the request starts, so they count as fetched
            // while the fetch is still in flight.
            if (!_fetchedMonths.Contains(prevKey))
            {
                _fetchedMonths.Add(prevKey);
                fetchMonthPrev = true;
            }

            if (!_fetchedMonths.Contains(currentKey))
            {
                _fetchedMonths.Add(currentKey);
                fetchMonthCurrent = true;
            }

            if (!_fetchedMonths.Contains(nextKey))
            {
                _fetchedMonths.Add(nextKey);
                fetchMonthNext = true;
            }

            // Nothing is missing, so the method only moves the selection and skips the busy state.
            if (!fetchMonthPrev && !fetchMonthCurrent && !fetchMonthNext)
            {
                Device.BeginInvokeOnMainThread(() => SelectedDate = date);
                return;
            }

            Device.BeginInvokeOnMainThread(() =>
            {
                IsActionRunning = true;
                IsButtonEnabled = false;
            });

            try
            {
                IList<CalendarScheduledTask> allMonthApppointments;

                // The start of the range comes from the first missing month (previous, current,
                // next in that order) and the end from the last missing one.
                if (fetchMonthPrev)
                {
                    if (fetchMonthCurrent)
                    {
                        if (fetchMonthNext)
                        {
                            allMonthApppointments = await _calendarAppointmentService
                                .Get(prevMonth.FirstDayOfMonth(), nextMonth.LastDayOfMonth().EndOfDay())
                                .RunOnThread();
                        }
                        else
                        {
                            allMonthApppointments = await _calendarAppointmentService
                                .Get(prevMonth.FirstDayOfMonth(), date.LastDayOfMonth().EndOfDay())
                                .RunOnThread();
                        }
                    }
                    else
                    {
                        if (fetchMonthNext)
                        {
                            allMonthApppointments = await _calendarAppointmentService
                                .Get(prevMonth.FirstDayOfMonth(), nextMonth.LastDayOfMonth().EndOfDay())
                                .RunOnThread();
                        }
                        else
                        {
                            allMonthApppointments = await _calendarAppointmentService
                                .Get(prevMonth.FirstDayOfMonth(), prevMonth.LastDayOfMonth().EndOfDay())
                                .RunOnThread();
                        }
                    }
                }
                else
                {
                    // Worked case: the previous month is already loaded while the current and next
                    // are missing. The request then runs from the current month's first day to the
                    // end of the next month's last day.
                    if (fetchMonthCurrent)
                    {
                        if (fetchMonthNext)
                        {
                            allMonthApppointments = await _calendarAppointmentService
                                .Get(date.FirstDayOfMonth(), nextMonth.LastDayOfMonth().EndOfDay())
                                .RunOnThread();
                        }
                        else
                        {
                            allMonthApppointments = await _calendarAppointmentService
                                .Get(date.FirstDayOfMonth(), date.LastDayOfMonth().EndOfDay())
                                .RunOnThread();
                        }
                    }
                    else
                    {
                        // Only the next month is missing here.
                        allMonthApppointments = await _calendarAppointmentService
                            .Get(nextMonth.FirstDayOfMonth(), nextMonth.LastDayOfMonth().EndOfDay())
                            .RunOnThread();
                    }
                }

                // Same hiding rules as in LoadDataMonth, applied to the combined batch.
                if (!_showCurrentIntervention && _scheduledTaskType == ScheduledTaskTypeEnum.Intervention && _intervention != null)
                {
                    if (!_intervention.CurrentAppointment.IsEmpty)
                    {
                        // Remove current intervention appointment from the displayed appointments
                        var interventionAppointment = allMonthApppointments
                            .OfType<CalendarInterventionAppointment>()
                            .FirstOrDefault(x => x.ScheduledTaskId == _intervention.CurrentAppointment.Id);
                        if (interventionAppointment != null)
                        {
                            allMonthApppointments.Remove(interventionAppointment);
                        }
                    }
                }

                if (!_showAppointmentIsInParameter && _appointmentToUpdate != null)
                {
                    // Remove current intervention appointment from the displayed appointments
                    var interventionAppointment = allMonthApppointments
                        .OfType<CalendarInterventionAppointment>()
                        .FirstOrDefault(x => x.ScheduledTaskId == _appointmentToUpdate.Id);
                    if (interventionAppointment != null)
                    {
                        allMonthApppointments.Remove(interventionAppointment);
                    }
                }

                // Merged into the cache the same way as single-month loads, keeping the first
                // occurrence per ScheduledTaskId.
                _appointments = _appointments
                    .Concat(allMonthApppointments)
                    .DistinctBy(a => a.ScheduledTaskId)
                    .ToList();

                Device.BeginInvokeOnMainThread(() => SelectedDate = date);

                RaisePropertyChanged(nameof(Appointments));
                OnAppointmentsChanged();
            }
            finally
            {
                Device.BeginInvokeOnMainThread(() =>
                {
                    IsActionRunning = false;
                    IsButtonEnabled = true;
                });
            }
        }

        /// <summary>
        /// Week counterpart of LoadDataMonth. The key pairs date.Year with GetWeekOfYear, and the
        /// range runs from FirstDayOfWeek to the end of LastDayOfWeek. Week keys live in their own
        /// list, so loading a week does not mark its month as fetched; a later month load fetches
        /// those days again and the merge drops the duplicates.
        /// </summary>
        public async Task LoadDataWeek(DateTime date)
        {
            var key = $"{date.Year}-{date.GetWeekOfYear()}";
            if (_fetchedWeeks.Contains(key))
            {
                Device.BeginInvokeOnMainThread(() => SelectedDate = date);
                return;
            }

            Device.BeginInvokeOnMainThread(() =>
            {
                IsActionRunning = true;
                IsButtonEnabled = false;
            });
            // Recorded before the await, as in LoadDataMonth.
            _fetchedWeeks.Add(key);

            try
            {
                var weekApppointments = await _calendarAppointmentService
                    .Get(date.FirstDayOfWeek(), date.LastDayOfWeek().EndOfDay())
                    .RunOnThread();

                // Same hiding rules as the month loads.
                if (!_showCurrentIntervention && _scheduledTaskType == ScheduledTaskTypeEnum.Intervention && _intervention != null)
                {
                    if (!_intervention.CurrentAppointment.IsEmpty)
                    {
                        // Remove current intervention appointment from the displayed appointments
                        var interventionAppointment = weekApppointments
                            .OfType<CalendarInterventionAppointment>()
                            .FirstOrDefault(x => x.ScheduledTaskId == _intervention.CurrentAppointment.Id);
                        if (interventionAppointment != null)
                        {
                            weekApppointments.Remove(interventionAppointment);
                        }
                    }
                }

                if (!_showAppointmentIsInParameter && _appointmentToUpdate != null)
                {
                    // Remove current intervention appointment from the displayed appointments
                    var interventionAppointment = weekApppointments
                        .OfType<CalendarInterventionAppointment>()
                        .FirstOrDefault(x => x.ScheduledTaskId == _appointmentToUpdate.Id);
                    if (interventionAppointment != null)
                    {
                        weekApppointments.Remove(interventionAppointment);
                    }
                }

                // Week and month results share the one cache list that CalendarDate and the
                // navigation calls receive.
                _appointments = _appointments
                    .Concat(weekApppointments)
                    .DistinctBy(a => a.ScheduledTaskId)
                    .ToList();

                Device.BeginInvokeOnMainThread(() => SelectedDate = date);

                RaisePropertyChanged(nameof(Appointments));
                OnAppointmentsChanged();
            }
            finally
            {
                Device.BeginInvokeOnMainThread(() =>
                {
                    IsActionRunning = false;
                    IsButtonEnabled = true;
                });
            }
        }

        /// <summary>
        /// Dispatches on the mode chosen at initialization: the scheduling modes go straight to the
        /// add-appointment screen, and plain mode asks what to create.
        /// </summary>
        private async Task AddAppointmentCommandAsync()
        {
            switch (_scheduledTaskType)
            {
                case ScheduledTaskTypeEnum.Intervention:
                case ScheduledTaskTypeEnum.Event:
                    ShowAddAppointment();
                    break;
                case ScheduledTaskTypeEnum.NotSpecified:
                    await ShowCreateScheduledTask();
                    break;
            }
        }

        /// <summary>
        /// Requires a writable configuration, no load in progress (IsButtonEnabled) and at least
        /// one creation right: customers plus intervention creation together, intervention
        /// scheduling, or event creation. Example: a user who has only ShowClientsMobile meets none
        /// of these, so the button stays disabled.
        /// </summary>
        private bool AppointmentExecuteCondition()
        {
            return !Configuration.IsReadonly
                   && IsButtonEnabled
                   && ((CanShowCustomers && CanCreateIntervention) || CanScheduleIntervention || CanCreateEvent);
        }

        private bool EnableCondition()
        {
            return !IsActionRunning;
        }

        /// <summary>
        /// View switching also needs CanSwitchView, which is false in both scheduling modes.
        /// </summary>
        private bool EnableViewExecuteCondition()
        {
            return !Configuration.IsReadonly && !IsActionRunning && CanSwitchView;
        }

        /// <summary>
        /// Resets both period caches and the appointment list, so every period is fetched again
        /// after re-initialization. The user and the planning settings are awaited first, and all
        /// bindable properties are then set in one block on the main thread.
        /// </summary>
        private async Task InternalInitialize(bool comingFromNewIntervention)
        {
            _fetchedWeeks = new List<string>();
            _fetchedMonths = new List<string>();
            _appointments = new List<CalendarScheduledTask>();

            var user = await _userService
                .GetConnectedUser()
                .RunOnThread();

            var settings = await _settingsService
                .GetPlanning()
                .RunOnThread();

            Device.BeginInvokeOnMainThread(() =>
            {
                // A check icon in the scheduling modes and a calendar-plus icon otherwise; the
                // scheduling modes also force the view to CompactDay.
                FloatingButtonIcon = comingFromNewIntervention ? "fa_check.png" : "fa_calendar_plus_o.png";
                CanSwitchView = !comingFromNewIntervention;
                if (comingFromNewIntervention)
                {
                    ViewMode = CalendarViewMode.CompactDay;
                }

                // Each right is granted only when user.IsRight holds and the listed action is
                // present. Coming from a new intervention grants CanShowCustomers without that
                // check.
                CanShowCustomers = comingFromNewIntervention || (user.IsRight && user.R.AuthorizedActions.Contains(UserAuthorizedActionEnum.ShowClientsMobile));
                CanCreateIntervention = (user.IsRight && user.R.AuthorizedActions.Contains(UserAuthorizedActionEnum.CreateInterventionsMobile));
                CanCreateEvent = (user.IsRight && user.R.AuthorizedActions.Contains(UserAuthorizedActionEnum.ManageEvents));
                // The scheduling right applies only in intervention mode when an intervention was
                // given.
                CanScheduleIntervention = (_scheduledTaskType == ScheduledTaskTypeEnum.Intervention && _intervention != null && user.IsRight && user.R.AuthorizedActions.Contains(UserAuthorizedActionEnum.ScheduleInterventionsMobile));

                if (settings.IsRight)
                {
                    // TimeSlotInMins is read as minutes and StartHour and EndHour as hours, e.g.
                    // 30, 8 and 18 give a 30-minute grid from 08:00 to 18:00.
                    TimelineInterval = TimeSpan.FromMinutes(settings.R.TimeSlotInMins);
                    DayStartTime = TimeSpan.FromHours(settings.R.StartHour);
                    DayEndTime = TimeSpan.FromHours(settings.R.EndHour);
                    WeekNumbersDisplayMode = settings.R.DisplayWeekend ? "Show" : "Hide";
                }
                else
                {
                    // Fallback when the planning settings cannot be read: hourly slots from 08:00
                    // to 19:00.
                    TimelineInterval = TimeSpan.FromMinutes(60);
                    DayStartTime = TimeSpan.FromHours(8);
                    DayEndTime = TimeSpan.FromHours(19);
                    WeekNumbersDisplayMode = "Hide";
                }
            });
        }

        /// <summary>
        /// Cycles Agenda to CompactDay to Month to Week and back to Agenda; Week reaches Agenda
        /// through the default branch. Each step stores the new view in
        /// AdvancedSettings.DefaultCalendarView, using the same 0 to 3 codes that SetDefaultView
        /// reads.
        /// </summary>
        private void SwitchViewMode()
        {
            switch (ViewMode)
            {
                case CalendarViewMode.CompactDay:
                    ViewMode = CalendarViewMode.Month;
                    FormatDate = LONG_DATE_FORMAT;
                    AdvancedSettings.DefaultCalendarView = 2;
                    break;
                case CalendarViewMode.Month:
                    ViewMode = CalendarViewMode.Week;
                    FormatDate = LONG_DATE_FORMAT;
                    AdvancedSettings.DefaultCalendarView = 3;
                    break;
                case CalendarViewMode.Agenda:
                    ViewMode = CalendarViewMode.CompactDay;
                    FormatDate = LONG_DATE_FORMAT;
                    AdvancedSettings.DefaultCalendarView = 1;
                    break;
                default:
                    ViewMode = CalendarViewMode.Agenda;
                    FormatDate = YEAR_MONTH_FORMAT;
                    AdvancedSettings.DefaultCalendarView = 0;
                    break;
            }
        }

        /// <summary>
        /// On iOS the view is CompactDay whatever code is stored. Elsewhere, codes 1, 2 and 3 give
        /// CompactDay, Month and Week, and any other value gives Agenda with the year-month format.
        /// </summary>
        private void SetDefaultView()
        {
            if (Device.RuntimePlatform == "iOS")
            {
                ViewMode = CalendarViewMode.CompactDay;
                FormatDate = LONG_DATE_FORMAT;

                return;
            }

            switch (AdvancedSettings.DefaultCalendarView)
            {
                case 1:
                    ViewMode = CalendarViewMode.CompactDay;
                    FormatDate = LONG_DATE_FORMAT;
                    break;
                case 2:
                    ViewMode = CalendarViewMode.Month;
                    FormatDate = LONG_DATE_FORMAT;
                    break;
                case 3:
                    ViewMode = CalendarViewMode.Week;
                    FormatDate = LONG_DATE_FORMAT;
                    break;
                default:
                    ViewMode = CalendarViewMode.Agenda;
                    FormatDate = YEAR_MONTH_FORMAT;
                    break;
            }
        }

        /// <summary>
        /// Agenda steps back by month from the first of the selected month, e.g. the 15th of month
        /// 5 becomes the 1st of month 4; with no selection it counts from the current month. Other
        /// views step back one day.
        /// </summary>
        private void PreviousDate()
        {
            if (ViewMode == CalendarViewMode.Agenda)
            {
                if (SelectedDate.HasValue)
                {
                    var date = new DateTime(SelectedDate.Value.Year, SelectedDate.Value.Month, 1);
                    SelectedDate = date.AddMonths(-1);
                }
                else
                {
                    var date = new DateTime(DateTime.Now.Year, DateTime.Now.Month, 1);
                    SelectedDate = date.AddMonths(-1);
                }
            }
            else
            {
                // With no selection this yields null, which the SelectedDate setter ignores, so
                // nothing moves.
                SelectedDate = SelectedDate?.AddDays(-1);
            }
        }

        /// <summary>
        /// Mirror of PreviousDate: one month forward in Agenda and one day forward otherwise, e.g.
        /// the 31st of month 1 in Agenda becomes the 1st of month 2.
        /// </summary>
        private void NextDate()
        {
            if (ViewMode == CalendarViewMode.Agenda)
            {
                if (SelectedDate.HasValue)
                {
                    var date = new DateTime(SelectedDate.Value.Year, SelectedDate.Value.Month, 1);
                    SelectedDate = date.AddMonths(1);
                }
                else
                {
                    var date = new DateTime(DateTime.Now.Year, DateTime.Now.Month, 1);
                    SelectedDate = date.AddMonths(1);
                }
            }
            else
            {
                SelectedDate = SelectedDate?.AddDays(1);
            }
        }

        /// <summary>
        /// With exactly one allowed choice it acts directly. Otherwise the choices appear in an
        /// action sheet and the returned label is converted back to an ActionSheetEnum. Cancelling
        /// and the edit answers do nothing, and any other answer shows an alert titled with the
        /// chosen label.
        /// </summary>
        private async Task ShowCreateScheduledTask()
        {
            var buttons = CreateButtonsActionForCreateScheduledTask();
            if (buttons.Length == 1)
            {
                if (CanShowCustomers && CanCreateIntervention)
                {
                    ShowCreateIntervention();
                }
                else if (CanCreateEvent)
                {
                    ShowCreateEvent();
                }
            }
            else
            {
                var action = await _userMessageManager.Dialog.DisplayActionSheet(AppResources.ChooseAction, AppResources.ActionNothing, null, buttons);
                switch (ActionSheetHelper.Convert(action))
                {
                    case ActionSheetEnum.CreateIntervention:
                        ShowCreateIntervention();
                        break;
                    case ActionSheetEnum.CreateEvent:
                        ShowCreateEvent();
                        break;
                    case ActionSheetEnum.EditIntervention:
                    case ActionSheetEnum.EditEvent:
                    case ActionSheetEnum.Nothing:
                    case ActionSheetEnum.None:
                        break;
                    default:
                        // Any other answer is reported as not implemented.
                        await _userMessageManager.Dialog.DisplayAlert(action, AppResources.FeatureNotYetImplemented, AppResources.Ok);
                        break;
                }
            }
        }

        /// <summary>
        /// Needs a selected date. The CalendarDate carries that date and the whole loaded list.
        /// Customer search opens first, and the create-intervention screen then opens with the
        /// chosen customer.
        /// </summary>
        private void ShowCreateIntervention()
        {
            if (!_selectedDate.HasValue)
            {
                return;
            }

            var calendarDate = new CalendarDate(_selectedDate.Value, _appointments);
            _navigationManager.ShowSearchCustomer(
                ci => _navigationManager.ShowCreateIntervention(ci, calendarDate, null));
        }

        /// <summary>
        /// Like ShowCreateIntervention but without a customer step: the event screen receives the
        /// same CalendarDate built from the selection and the full cache.
        /// </summary>
        private void ShowCreateEvent()
        {
            if (!_selectedDate.HasValue)
            {
                return;
            }

            var calendarDate = new CalendarDate(_selectedDate.Value, _appointments);
            _navigationManager.ShowCreateEvent(calendarDate);
        }

        /// <summary>
        /// Nothing opens without a selected date, or in intervention mode without an intervention.
        /// When showCurrentIntervention is false, every appointment whose LinkId equals the
        /// intervention's Id is left out of the list passed on; appointments with no LinkId are
        /// kept.
        /// </summary>
        private void ShowAddAppointment()
        {
            if (!_selectedDate.HasValue)
            {
                return;
            }

            switch (_scheduledTaskType)
            {
                case ScheduledTaskTypeEnum.Intervention when _intervention != null:
                    var currentAppointments = _showCurrentIntervention
                                                  ? _appointments.ToList()
                                                  : _appointments.Where(x => !x.LinkId.HasValue || x.LinkId.Value != _intervention.Id).ToList();
                    _navigationManager.ShowAddAppointmentForIntervention(_intervention, _appointmentToUpdate, _selectedDate.Value, currentAppointments);
                    break;
                case ScheduledTaskTypeEnum.Event:
                    _navigationManager.ShowAddAppointmentForEvent(_selectedDate.Value, _appointments.ToList());
                    break;
            }
        }

        /// <summary>
        /// ShowCreateScheduledTask uses the count of these buttons: a single entry takes the direct
        /// path, with intervention checked first and then event, in the same order as here.
        /// </summary>
        private string[] CreateButtonsActionForCreateScheduledTask()
        {
            var buttons = new List<string>();

            if (CanShowCustomers && CanCreateIntervention)
            {
                buttons.Add(AppResources.ActionCreateIntervention);
            }

            if (CanCreateEvent)
            {
                buttons.Add(AppResources.ActionCreateEvent);
            }

            return buttons.ToArray();
        }

        /// <summary>
        /// Passes the accumulated list rather than the latest batch.
        /// </summary>
        private void OnAppointmentsChanged()
        {
            CalendarScheduledTasksChanged?.Invoke(this, new CalendarScheduledTasksEventArgs(_appointments));
        }
    }
}
