/*
 * Pairs one calendar day with its scheduled tasks; both are set once at construction and the given
 * list is stored as-is, not copied.
 */
using System;
using System.Collections.Generic;
using Velvivio.Model.Appointment.Calendar;

namespace Velvivio.Model.Appointment
{
    public class CalendarDate : ICalendarDate
    {
        public CalendarDate(DateTime date, IList<CalendarScheduledTask> appointments)
        {
            Date = date;
            Appointments = appointments;
        }

        #region ICalendarDate

        public DateTime Date { get; }
        public IList<CalendarScheduledTask> Appointments { get; }

        #endregion
    }
}
