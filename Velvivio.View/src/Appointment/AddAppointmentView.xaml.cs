/*
 * A page that binds to an injected appointment view model and forwards its two initialization
 * calls, one for an intervention and one for an event, to that view model, returning whatever
 * result the view model reports.
 */
namespace Velvivio.View.Appointment
{
    using System.Collections.Generic;
    using System.Threading.Tasks;
    using Velvivio.Model.Appointment;
    using Velvivio.Model.Appointment.Calendar;
    using Velvivio.Model.Intervention;
    using Velvivio.Model.View;
    using Velvivio.ViewModel.Appointment;

    public partial class AddAppointmentView : IAddAppointmentView
    {
        private readonly IAddAppointmentViewModel _addAppointmentViewModel;
        public AddAppointmentView(IAddAppointmentViewModel addAppointmentViewModel)
        {
            InitializeComponent();
            _addAppointmentViewModel = addAppointmentViewModel;
            // Making the injected view model the binding context lets the page's bindings resolve
            // against it.
            BindingContext = _addAppointmentViewModel;
        }

        /// <summary>
        /// Passes all four arguments through unchanged and awaits the view model's answer.
        /// </summary>
        public async Task<bool> InitializeForIntervention(IIntervention intervention, IAppointment appointmentToUpdate, System.DateTime selectedDate, IList<CalendarScheduledTask> appointmentsAlreadyExistForSelectedDate)
        {
            return await _addAppointmentViewModel.InitializeForIntervention(intervention, appointmentToUpdate, selectedDate, appointmentsAlreadyExistForSelectedDate);
        }

        /// <summary>
        /// Same forwarding as the intervention variant, but with only the date and the existing
        /// tasks.
        /// </summary>
        public async Task<bool> InitializeForEvent(System.DateTime selectedDate, IList<CalendarScheduledTask> appointmentsAlreadyExistForSelectedDate)
        {
            return await _addAppointmentViewModel.InitializeForEvent(selectedDate, appointmentsAlreadyExistForSelectedDate);
        }
    }
}
