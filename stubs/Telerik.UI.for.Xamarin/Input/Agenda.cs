// Stand-in for Telerik UI for Xamarin agenda styling: a selector that picks a style for each appointment row.
using Xamarin.Forms;

namespace Telerik.XamarinForms.Input
{
    public class AgendaAppointmentItem
    {
        public AgendaAppointmentItem(IAppointment appointment)
        {
            Appointment = appointment;
        }

        public IAppointment Appointment { get; }
    }

    public class AgendaAppointmentItemStyle
    {
        public Color TitleTextColor { get; set; }

        public Color TimeDurationTextColor { get; set; }

        public Color DaysDurationTextColor { get; set; }

        public FontAttributes TitleFontAttributes { get; set; }
    }

    public abstract class AgendaItemStyleSelector
    {
        /// <summary>The style of one appointment row, or null for the agenda's default.</summary>
        public abstract AgendaAppointmentItemStyle SelectAppointmentItemStyle(AgendaAppointmentItem item);
    }
}
