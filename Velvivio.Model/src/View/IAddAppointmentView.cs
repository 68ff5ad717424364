/*
 * A view that sets up a new appointment either for an intervention or for an event. Both paths
 * take the selected date and the scheduled tasks already on that date.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Velvivio.Model.Appointment;
using Velvivio.Model.Appointment.Calendar;
using Velvivio.Model.Intervention;

namespace Velvivio.Model.View
{
    public interface IAddAppointmentView : IView
    {
        /// <summary>
        /// Only the intervention path also receives an appointment to update; both return a
        /// Task&lt;bool&gt; that callers await.
        /// </summary>
        Task<bool> InitializeForIntervention(IIntervention intervention, 
                                             IAppointment appointmentToUpdate, 
                                             DateTime selectedDate, 
                                             IList<CalendarScheduledTask> appointmentsAlreadyExistForSelectedDate);
        Task<bool> InitializeForEvent(DateTime selectedDate, 
                                      IList<CalendarScheduledTask> appointmentsAlreadyExistForSelectedDate);
    }
}
