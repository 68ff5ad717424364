// Stand-in for Telerik UI for Xamarin RadCalendar: a plain Xamarin.Forms view keeping dates, view mode and appointments, raising the change events.
using System;
using System.Collections.Generic;
using Telerik.XamarinForms.Common;
using Xamarin.Forms;

namespace Telerik.XamarinForms.Input
{
    /// <summary>
    /// Nothing is drawn here: the appointments, their style and SetStyleForCell are only stored,
    /// whereas RadCalendar renders them.
    /// </summary>
    public class RadCalendar : View
    {
        public static readonly BindableProperty DisplayDateProperty = BindableProperty.Create(
            nameof(DisplayDate), typeof(DateTime), typeof(RadCalendar), default(DateTime),
            defaultValueCreator: _ => DateTime.Today,
            propertyChanged: (b, o, n) => ((RadCalendar)b).DisplayDateChanged?.Invoke(b, new ValueChangedEventArgs<object>(o, n)));

        public static readonly BindableProperty SelectedDateProperty = BindableProperty.Create(
            nameof(SelectedDate), typeof(DateTime?), typeof(RadCalendar), null, BindingMode.TwoWay,
            propertyChanged: (b, o, n) => ((RadCalendar)b).SelectionChanged?.Invoke(b, new ValueChangedEventArgs<object>(o, n)));

        public static readonly BindableProperty ViewModeProperty = BindableProperty.Create(
            nameof(ViewMode), typeof(CalendarViewMode), typeof(RadCalendar), CalendarViewMode.Month,
            propertyChanged: (b, o, n) => ((RadCalendar)b).ViewChanged?.Invoke(b, new ValueChangedEventArgs<CalendarViewMode>((CalendarViewMode)o, (CalendarViewMode)n)));

        public static readonly BindableProperty AppointmentsSourceProperty = BindableProperty.Create(
            nameof(AppointmentsSource), typeof(IEnumerable<IAppointment>), typeof(RadCalendar));

        public static readonly BindableProperty AppointmentsStyleProperty = BindableProperty.Create(
            nameof(AppointmentsStyle), typeof(CalendarAppointmentsStyle), typeof(RadCalendar));

        private bool _nativeControlLoaded;

        public DateTime DisplayDate
        {
            get => (DateTime)GetValue(DisplayDateProperty);
            set => SetValue(DisplayDateProperty, value);
        }

        public DateTime? SelectedDate
        {
            get => (DateTime?)GetValue(SelectedDateProperty);
            set => SetValue(SelectedDateProperty, value);
        }

        public CalendarViewMode ViewMode
        {
            get => (CalendarViewMode)GetValue(ViewModeProperty);
            set => SetValue(ViewModeProperty, value);
        }

        public IEnumerable<IAppointment> AppointmentsSource
        {
            get => (IEnumerable<IAppointment>)GetValue(AppointmentsSourceProperty);
            set => SetValue(AppointmentsSourceProperty, value);
        }

        public CalendarAppointmentsStyle AppointmentsStyle
        {
            get => (CalendarAppointmentsStyle)GetValue(AppointmentsStyleProperty);
            set => SetValue(AppointmentsStyleProperty, value);
        }

        /// <summary>Gives the style of a cell, or null for the calendar's own.</summary>
        public Func<CalendarCell, CalendarCellStyle> SetStyleForCell { get; set; }

        /// <summary>The hour the day views scroll to.</summary>
        public TimeSpan? ScrolledTime { get; private set; }

        public event EventHandler<ValueChangedEventArgs<object>> DisplayDateChanged;

        public event EventHandler<ValueChangedEventArgs<object>> SelectionChanged;

        public event EventHandler<ValueChangedEventArgs<CalendarViewMode>> ViewChanged;

        /// <summary>Raised once, when the control is first laid out.</summary>
        public event EventHandler NativeControlLoaded;

        /// <summary>
        /// isAnimated is ignored and the result is always true, whereas RadCalendar animates the
        /// switch when asked.
        /// </summary>
        public bool TrySetViewMode(CalendarViewMode viewMode, bool isAnimated)
        {
            ViewMode = viewMode;
            return true;
        }

        /// <summary>
        /// This only records the time in ScrolledTime, whereas RadCalendar scrolls its day view to
        /// it.
        /// </summary>
        public void ScrollTimeIntoView(TimeSpan time)
        {
            ScrolledTime = time;
        }

        /// <summary>
        /// No native control exists here, so the first layout with a positive width and height
        /// stands in for its loading.
        /// </summary>
        protected override void OnSizeAllocated(double width, double height)
        {
            base.OnSizeAllocated(width, height);
            if (_nativeControlLoaded || width <= 0 || height <= 0)
                return;

            _nativeControlLoaded = true;
            NativeControlLoaded?.Invoke(this, EventArgs.Empty);
        }
    }
}
