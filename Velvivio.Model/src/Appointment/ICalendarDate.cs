/*
 * Pairs a single date with the calendar entries listed under it.
 */
using System;
using System.Collections.Generic;
using Velvivio.Model.Appointment.Calendar;

namespace Velvivio.Model.Appointment
{
    public interface ICalendarDate
    {
        DateTime Date { get; }
        IList<CalendarScheduledTask> Appointments { get; }
    }
}
