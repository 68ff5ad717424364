/*
 * Prepares appointment creation either for an intervention, optionally updating an existing
 * appointment, or for a plain event, each given the selected date and that date's scheduled tasks.
 */
using Velvivio.Model.Appointment;
using Velvivio.Model.Appointment.Calendar;
using Velvivio.Model.Intervention;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace Velvivio.ViewModel.Appointment
{
    public interface IAddAppointmentViewModel
    {
        Task<bool> InitializeForIntervention(IIntervention intervention, IAppointment appointmentToUpdate, DateTime selectedDate,
                                              IList<CalendarScheduledTask> appointmentsAlreadyExistForSelectedDate);

        Task<bool> InitializeForEvent(DateTime selectedDate, IList<CalendarScheduledTask> appointmentsAlreadyExistForSelectedDate);
    }
}
