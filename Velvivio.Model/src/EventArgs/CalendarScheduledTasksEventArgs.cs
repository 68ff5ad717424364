/*
 * Event arguments that hand handlers a list of calendar scheduled tasks. The constructor stores
 * the caller's list reference as is, so handlers share that list.
 */
using Velvivio.Model.Appointment.Calendar;
using System.Collections.Generic;

namespace Velvivio.Model.EventArgs
{
    public class CalendarScheduledTasksEventArgs : System.EventArgs
    {
        public CalendarScheduledTasksEventArgs(IList<CalendarScheduledTask> calendarScheduledTasks)
            => CalendarScheduledTasks = calendarScheduledTasks;

        public IList<CalendarScheduledTask> CalendarScheduledTasks { get; }
    }
}
