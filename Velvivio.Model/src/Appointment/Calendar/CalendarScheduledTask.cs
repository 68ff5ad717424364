/*
 * Base for entries shown by the Telerik calendar: it holds the fields the calendar reads, plus the
 * ids, text color and extended title that subclasses fill through protected setters.
 */
using System;
using Telerik.XamarinForms.Input;
using Xamarin.Forms;

namespace Velvivio.Model.Appointment.Calendar
{
    public abstract class CalendarScheduledTask : Telerik.XamarinForms.Input.IAppointment
    {
        public Guid ScheduledTaskId { get; protected set; }
        public Guid? LinkId { get; protected set; }
        public Guid? UserId { get; protected set; }
        public DateTime StartDate { get; set; }
        public DateTime EndDate { get; set; }
        public string Title { get; set; }
        public Color Color { get; set; }
        public Color BorderColor { get; set; }
        public Color TextColor { get; protected set; }
        public bool IsAllDay { get; set; }
        public string Detail { get; set; }
        public FormattedString TitleExtended { get; protected set; }
        public CustomTextType DetailExtendedType { get; protected set; }

        /// <summary>
        /// Returns true when this entry overlaps the given period, meaning it covers the period's
        /// start, covers its end, or lies strictly inside it. Touching ends don't count: an entry
        /// from 9:00 to 10:00 checked against 10:00 to 11:00 fails all three tests and returns
        /// false.
        /// </summary>
        public bool IsPeriodIsNotAvailable(DateTime startDateTime, DateTime endDateTime)
        {
            if ((StartDate.CompareTo(startDateTime) <= 0 && EndDate.CompareTo(startDateTime) > 0)
                || (StartDate.CompareTo(endDateTime) < 0 && EndDate.CompareTo(endDateTime) >= 0)
                || (StartDate.CompareTo(startDateTime) > 0 && EndDate.CompareTo(endDateTime) < 0))
                return true;
            return false;
        }
    }
}
