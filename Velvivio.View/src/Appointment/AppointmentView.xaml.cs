/*
 * Drives a calendar page that loads scheduled tasks for the period around the displayed date and
 * styles each day cell. OnAppearing attaches the calendar events and a cache-update binding.
 * OnDisappearing detaches the calendar events, but drops the cache binding only when the
 * navigation manager's IsLast check holds. Date and selection changes reload only when the week,
 * month or year actually changes, while a view-mode change always reloads. The view model pushes
 * results back through events that set the appointment source and move the displayed date. Day
 * cells are tinted when an intervention appointment that day shares the postal code of the
 * customer given to InitializeForIntervention.
 */
using Velvivio.Model.Appointment.Calendar;
using Velvivio.Model.Appointment;
using Velvivio.Model.EventArgs;
using Velvivio.Model.Global;
using Velvivio.Model.Intervention;
using Velvivio.Model.View;
using Velvivio.Service.Messaging.Cache;
using Velvivio.Toolkit.Extensions;
using Velvivio.Toolkit.Helper;
using Velvivio.ViewModel.Appointment;
using Velvivio.ViewModel.Navigation;
using System.Linq;
using System.Threading.Tasks;
using Telerik.XamarinForms.Common;
using Telerik.XamarinForms.Input;
using Xamarin.Forms;
using Velvivio.Model;

namespace Velvivio.View.Appointment
{
    public partial class AppointmentView : IAppointmentView
    {
        private readonly IAppointmentViewModel _appointmentViewModel;
        private readonly ICacheMessagingService _cacheMessagingService;
        private readonly INavigationManager _navigationManager;

        /// <summary>
        /// Set only by InitializeForIntervention; it stays null when the intervention or its
        /// customer is null, and a null value turns off postal-code tinting.
        /// </summary>
        private IAddress _customerAddress;

        private readonly Color _gray = Color.FromHex("999999");
        private readonly Color _lightGray = Color.FromHex("EAEAEA");
        private readonly Color _dark = Color.FromHex("333333");
        private readonly Color _red = Color.FromHex("D42A28");
        private readonly Color _lightRed = Color.FromHex("E99493");
        private readonly Color _blank = Color.FromHex("F8F8F8");
        private readonly Color _veryLightBlue = Color.FromHex("D0E3ED");

        public AppointmentView(IAppointmentViewModel appointmentViewModel, ICacheMessagingService cacheMessagingService, INavigationManager navigationManager)
        {
            InitializeComponent();

            _appointmentViewModel = appointmentViewModel;
            _cacheMessagingService = cacheMessagingService;
            _navigationManager = navigationManager;

            BindingContext = _appointmentViewModel;

            // The calendar calls this for each cell it draws; it returns null for cells that are
            // not day cells.
            Calendar.SetStyleForCell = SetStyleForCell;

            _appointmentViewModel.CalendarScheduledTasksChanged += CalendarScheduledTasksChanged;
            _appointmentViewModel.SelectedDateChanged += SelectedDateChanged;
            _appointmentViewModel.GoToTimeNow += GoToTimeNowEvent;
        }

        public async Task Initialize()
        {
            await _appointmentViewModel.Initialize().RunOnThread();
        }

        public async Task InitializeForIntervention(IIntervention intervention, Velvivio.Model.Appointment.IAppointment appointmentToUpdate, bool showCurrentIntervention, bool showAppointmentIsInParameter)
        {
            // The null-conditional chain yields null instead of throwing when intervention or
            // Customer is missing.
            _customerAddress = intervention?.Customer?.Address;

            await _appointmentViewModel.InitializeForIntervention(intervention, appointmentToUpdate, showCurrentIntervention, showAppointmentIsInParameter).RunOnThread();
        }

        public async Task InitializeForEvent()
        {
            await _appointmentViewModel.InitializeForEvent().RunOnThread();
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();

            // The first load uses the calendar's current mode and the view model's selected date,
            // or today if that is null.
            LoadData(Calendar.ViewMode);

            Calendar.DisplayDateChanged += CalendarDisplayDateChanged;
            Calendar.SelectionChanged += CalendarSelectionChanged;
            Calendar.ViewChanged += CalendarViewChanged;
            Calendar.NativeControlLoaded += NativeControlLoaded;

            // A cache update reloads with whatever mode the calendar shows at that moment. The
            // static Subscriber is the same key used for unbinding.
            _cacheMessagingService.BindUpdateCache(Subscriber, sender => { LoadData(Calendar.ViewMode); });
        }

        protected override void OnDisappearing()
        {
            base.OnDisappearing();

            Calendar.DisplayDateChanged -= CalendarDisplayDateChanged;
            Calendar.SelectionChanged -= CalendarSelectionChanged;
            Calendar.ViewChanged -= CalendarViewChanged;
            Calendar.NativeControlLoaded -= NativeControlLoaded;

            // Unless IsLast returns true, the cache binding stays in place after the page
            // disappears; OnAppearing binds it again with the same key.
            if (_navigationManager.IsLast<IAppointmentView, IPlanningView>())
            {
                _cacheMessagingService.UnbindUpdateCache(Subscriber);
            }
        }

        private void CalendarDisplayDateChanged(object sender, ValueChangedEventArgs<object> e)
        {
            // With no previous date there is nothing to compare against. Both values are boxed
            // dates, and they are turned back into DateTime through a ToString and Parse round
            // trip.
            if (e.PreviousValue is null)
            {
                return;
            }

            LoadData(System.DateTime.Parse(e.PreviousValue.ToString()), System.DateTime.Parse(e.NewValue.ToString()));
        }

        private void CalendarSelectionChanged(object sender, ValueChangedEventArgs<object> e)
        {
            // Either side may be null. When CalendarScheduledTasksChanged resets SelectedDate to
            // null and back, each reported change has a null side, so that reset does not trigger
            // a reload here.
            if (e.PreviousValue is null || e.NewValue is null)
            {
                return;
            }

            LoadData(System.DateTime.Parse(e.PreviousValue.ToString()), System.DateTime.Parse(e.NewValue.ToString()));
        }

        private void CalendarViewChanged(object sender, ValueChangedEventArgs<CalendarViewMode> e)
        {
            LoadData(e.NewValue);
        }

        private void NativeControlLoaded(object sender, System.EventArgs args)
        {
            if (sender is RadCalendar calendar)
            {
                // Restores the view model's last view mode once the native calendar exists.
                calendar.TrySetViewMode(_appointmentViewModel.ViewMode, false);
            }
        }

        private void GoToTimeNowEvent(object sender, System.EventArgs e)
        {
            // Scrolls to the start of the current hour; for example, at 14:37 it scrolls to 14:00.
            Device.BeginInvokeOnMainThread(() => { Calendar.ScrollTimeIntoView(System.TimeSpan.FromHours(System.DateTime.Now.Hour)); });
        }

        private void LoadData(System.DateTime previousDate, System.DateTime newDate)
        {
            // The mode is mirrored to the view model on the main thread without waiting, which is
            // why the switch below reads Calendar.ViewMode directly.
            Device.BeginInvokeOnMainThread(() => { _appointmentViewModel.ViewMode = Calendar.ViewMode; });

            switch (Calendar.ViewMode)
            {
                case CalendarViewMode.CompactDay:
                case CalendarViewMode.Week:
                    // In week-based modes, moving from Monday to Wednesday of the same week loads
                    // nothing, and crossing into another week loads it. The year test catches
                    // equal week numbers in different years.
                    if (previousDate.GetWeekOfYear() != newDate.GetWeekOfYear() || previousDate.Year != newDate.Year)
                    {
                        _appointmentViewModel.LoadDataWeek(newDate).RunOnThread();
                    }

                    break;
                // In Month mode, moving from the 3rd to the 20th of the same month loads nothing.
                case CalendarViewMode.Month:
                    if (previousDate.Month != newDate.Month || previousDate.Year != newDate.Year)
                    {
                        _appointmentViewModel.LoadDataMonth(newDate).RunOnThread();
                    }

                    break;
                // Agenda and Months use the same month test as Month but call LoadDataMonths.
                case CalendarViewMode.Agenda:
                case CalendarViewMode.Months:
                    if (previousDate.Month != newDate.Month || previousDate.Year != newDate.Year)
                    {
                        _appointmentViewModel.LoadDataMonths(newDate).RunOnThread();
                    }

                    break;
            }
        }

        private void LoadData(CalendarViewMode viewMode)
        {
            // Unlike the date-pair overload, this one reloads unconditionally, so a mode switch
            // always fetches data.
            Device.BeginInvokeOnMainThread(() => { _appointmentViewModel.ViewMode = viewMode; });

            switch (viewMode)
            {
                case CalendarViewMode.CompactDay:
                case CalendarViewMode.Week:
                    // SelectedDate is nullable; today is used when nothing has been selected.
                    _appointmentViewModel.LoadDataWeek(_appointmentViewModel.SelectedDate ?? System.DateTime.Today).RunOnThread();
                    break;
                case CalendarViewMode.Month:
                    _appointmentViewModel.LoadDataMonth(_appointmentViewModel.SelectedDate ?? System.DateTime.Today).RunOnThread();
                    break;
                case CalendarViewMode.Agenda:
                case CalendarViewMode.Months:
                    _appointmentViewModel.LoadDataMonths(_appointmentViewModel.SelectedDate ?? System.DateTime.Today).RunOnThread();

                    break;
            }
        }

        private void CalendarScheduledTasksChanged(object sender, CalendarScheduledTasksEventArgs e)
        {
            Device.BeginInvokeOnMainThread(() =>
            {
                Calendar.AppointmentsSource = e.CalendarScheduledTasks;
                Calendar.AppointmentsStyle = GetAppointmentStyleByPlatform();
                // Clearing and then restoring SelectedDate gives the calendar a real change to
                // apply even when the date is unchanged, so the selection shows against the new
                // appointment source.
                Calendar.SelectedDate = null;
                Calendar.SelectedDate = _appointmentViewModel.SelectedDate;

                // The auto-scroll happens only in Week view when the displayed day is today.
                if (Calendar.DisplayDate.Date == System.DateTime.Today && Calendar.ViewMode == CalendarViewMode.Week)
                {
                    Calendar.ScrollTimeIntoView(System.TimeSpan.FromHours(System.DateTime.Now.Hour));
                }
            });
        }

        private void SelectedDateChanged(object sender, DateChangedEventArgs e)
        {
            Device.BeginInvokeOnMainThread(() => { Calendar.DisplayDate = e.NewDate; });
        }

        private void OnDateSelected(object sender, DateChangedEventArgs e)
        {
            // Puts the calendar back on the view model's date, or on today when none is selected.
            Device.BeginInvokeOnMainThread(() => { Calendar.DisplayDate = _appointmentViewModel.SelectedDate ?? System.DateTime.Today; });
        }

        private bool IsContainsZipcodeOfIntervention(System.DateTime cellDate)
        {
            // Without appointments or a customer address, no cell is tinted.
            if (Calendar.AppointmentsSource == null || _customerAddress == null)
            {
                return false;
            }

            // Keeps the appointments starting on the cell's day, narrows them to intervention
            // appointments, and matches their zip code exactly against the customer's PostalCode.
            return Calendar.AppointmentsSource
                .Where(a => cellDate.IsSameDay(a.StartDate))
                .OfType<CalendarInterventionAppointment>()
                .Any(a => a.InterventionZipCode == _customerAddress.PostalCode);
        }

        private CalendarCellStyle SetStyleForCell(CalendarCell cell)
        {
            // These are the base values shared by every day cell; the checks below override them
            // in order, so later checks win.
            var styleCell = new CalendarCellStyle
            {
                BackgroundColor = Color.White,
                BorderColor = _lightGray,
                BorderThickness = DeviceHelper.OnPlatform(new Thickness(0, 0, 0, 1), 1),
                FontSize = DeviceHelper.OnPlatform(18d, 12d),
                TextColor = _dark
            };

            if (cell is CalendarDayCell cellDay)
            {
                if (cellDay.Date.IsSunday())
                {
                    styleCell.TextColor = _red;
                }

                if (cellDay.IsToday)
                {
                    styleCell.FontAttributes = FontAttributes.Bold;
                }

                // Days outside the current month get the pale background. Today gets its own text
                // colour, other weekdays turn gray, and a Sunday keeps the red set above.
                if (!cellDay.IsFromCurrentMonth)
                {
                    styleCell.BackgroundColor = _blank;

                    if (cellDay.IsToday)
                    {
                        styleCell.TextColor = Color.FromHex("73AEEF");
                    }
                    else if (!cellDay.Date.IsSunday())
                    {
                        styleCell.TextColor = _gray;
                    }
                }

                // Selection overrides the text colour again in three cases: a weekday in the
                // current month, a weekday outside it, and, through the else branch, any Sunday.
                if (cellDay.IsSelected)
                {
                    if (cellDay.IsFromCurrentMonth && !cellDay.Date.IsSunday())
                    {
                        styleCell.TextColor = DeviceHelper.OnPlatform(Color.White, Color.Black);
                    }
                    else if (!cellDay.IsFromCurrentMonth && !cellDay.Date.IsSunday())
                    {
                        styleCell.TextColor = DeviceHelper.OnPlatform(_lightGray, _gray);
                    }
                    else
                    {
                        styleCell.TextColor = DeviceHelper.OnPlatform(_lightRed, _red);
                    }
                }

                // This check runs last, so the tint replaces the pale out-of-month background too.
                if (IsContainsZipcodeOfIntervention(cellDay.Date))
                {
                    styleCell.BackgroundColor = _veryLightBlue;
                }

                return styleCell;
            }

            return null;
        }

        private CalendarAppointmentsStyle GetAppointmentStyleByPlatform()
        {
            var style = new CalendarAppointmentsStyle
            {
                ShapesHorizontalLocation = HorizontalLocation.Center,
                ShapesVerticalLocation = VerticalLocation.Top,
                ShapesOrientation = Orientation.Horizontal,
                ShapeSize = new Size(4, 4),
                DisplayMode = AppointmentDisplayMode.ShapeIndicatorBetweenSegments,
                ShapeType = CalendarAppointmentShapeType.Ellipse,
                MaxCount = 10,
                MoreTextFormatString = "+{0}",
                MoreTextColor = Color.Black,
                ReserveIndicatorSpace = false
            };

            // Android and iOS differ only in DisplayMode. Any other platform gets a default style
            // that discards all the settings above.
            switch (Device.RuntimePlatform)
            {
                case Device.Android:
                    style.DisplayMode = AppointmentDisplayMode.ShapeIndicatorWithinSegment;
                    break;
                case Device.iOS:
                    style.DisplayMode = AppointmentDisplayMode.ShapeIndicatorBetweenSegments;
                    break;
                default:
                    return new CalendarAppointmentsStyle();
            }

            return style;
        }

        /// <summary>
        /// The key for the cache binding, shared by all instances, so every page binds and unbinds
        /// under the same object.
        /// </summary>
        static readonly object Subscriber = new object();
    }
}
