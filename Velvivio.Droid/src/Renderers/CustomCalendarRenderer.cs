/*
 * Registers a calendar renderer that shows the calendar title in every display mode except day
 * view. The handler is attached once the native control exists and detached when the renderer is
 * disposed.
 */
using Android.Content;
using Com.Telerik.Widget.Calendar;
using Telerik.XamarinForms.Input;
using Telerik.XamarinForms.InputRenderer.Android;
using Xamarin.Forms.Platform.Android;
using static Com.Telerik.Widget.Calendar.RadCalendarView;

[assembly: Xamarin.Forms.ExportRenderer(typeof(RadCalendar), typeof(Velvivio.Droid.Renderers.CustomCalendarRenderer))]

namespace Velvivio.Droid.Renderers
{
    public class CustomCalendarRenderer : CalendarRenderer
    {
        public CustomCalendarRenderer(Context context) : base(context)
        { }

        protected override void OnElementChanged(ElementChangedEventArgs<RadCalendar> e)
        {
            base.OnElementChanged(e);

            if (Control != null)
            {
                Control.DisplayModeChanged += DisplayModeChanged;
            }
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && Control != null)
            {
                // The handler is removed before base disposal, while Control is still available.
                Control.DisplayModeChanged -= DisplayModeChanged;
            }

            base.Dispose(disposing);
        }

        private void DisplayModeChanged(object sender, DisplayModeChangedEventArgs e)
        {
            // e.P1 holds the new display mode, so switching to Day hides the title and switching
            // to any other mode shows it.
            Control.ShowTitle = e.P1 != CalendarDisplayMode.Day;
        }
    }
}
