/*
 * An appointment view with three asynchronous setups: a general one, one for an intervention with
 * an appointment to update and two display flags, and one for an event.
 */
using System.Threading.Tasks;
using Velvivio.Model.Appointment;
using Velvivio.Model.Intervention;

namespace Velvivio.Model.View
{
    public interface IAppointmentView : IView
    {
        Task Initialize();
        Task InitializeForIntervention(IIntervention intervention, 
                                       IAppointment appointmentToUpdate, 
                                       bool showCurrentIntervention,
                                       bool showAppointmentIsInParameter);
        Task InitializeForEvent();
    }
}
