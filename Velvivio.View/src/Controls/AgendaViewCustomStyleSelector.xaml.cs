/*
 * Picks a text style for each agenda row of a Telerik calendar according to the kind of
 * appointment behind it. Intervention and event appointments get the same recipe and differ only
 * in which status enum marks them cancelled; any other appointment gets no style object.
 */
using Telerik.XamarinForms.Input;
using Xamarin.Forms;
using Velvivio.Toolkit;
using Velvivio.Model.Appointment.Calendar;
using Velvivio.Model.Appointment;
using Velvivio.Toolkit.Helper;
using Velvivio.Toolkit.Extensions;
using Velvivio.Model.Appointment.Status;
using Velvivio.Model.Event.Status;
using Velvivio.Model.Event;

namespace Velvivio.View.Controls
{
    public class CustomAgendaViewItemStyleSelector : AgendaItemStyleSelector
    {
        public override AgendaAppointmentItemStyle SelectAppointmentItemStyle(AgendaAppointmentItem item)
        {
            Telerik.XamarinForms.Input.IAppointment appointment = item.Appointment;
            // Intervention and event appointments take separate branches because each one compares
            // its Status against a different enum.
            if (appointment is CalendarInterventionAppointment interventionAppointment)
            {
                // Each colour comes from DeviceHelper.OnPlatform. The first title option sets the
                // appointment colour to 0.25 alpha, combines it with white and derives a text
                // colour from the result. A cancelled appointment gets an italic title; every
                // other status gets bold.
                return new AgendaAppointmentItemStyle
                {
                    TitleTextColor = DeviceHelper.OnPlatform<Color>(interventionAppointment.Color.SetAlpha(0.25).Combine(Color.White).GetTextColor(), interventionAppointment.TextColor),
                    TimeDurationTextColor = DeviceHelper.OnPlatform<Color>(Color.Black, interventionAppointment.TextColor),
                    DaysDurationTextColor = DeviceHelper.OnPlatform<Color>(Color.Black, interventionAppointment.TextColor),
                    TitleFontAttributes = interventionAppointment.Status == AppointmentStatusEnum.Cancelled ? FontAttributes.Italic : FontAttributes.Bold
                };
            }
            else if (appointment is CalendarEventAppointment eventAppointment)
            {
                return new AgendaAppointmentItemStyle
                {
                    TitleTextColor = DeviceHelper.OnPlatform<Color>(eventAppointment.Color.SetAlpha(0.25).Combine(Color.White).GetTextColor(), eventAppointment.TextColor),
                    TimeDurationTextColor = DeviceHelper.OnPlatform<Color>(Color.Black, eventAppointment.TextColor),
                    DaysDurationTextColor = DeviceHelper.OnPlatform<Color>(Color.Black, eventAppointment.TextColor),
                    TitleFontAttributes = eventAppointment.Status == Model.Event.Status.EventStatusEnum.Cancelled ? FontAttributes.Italic : FontAttributes.Bold
                };
            }
            // Reached for any appointment that is neither an intervention nor an event.
            return null;
        }
    }
}
