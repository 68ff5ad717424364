/*
 * A view for creating an event, set up asynchronously from a calendar date.
 */
using System.Threading.Tasks;
using Velvivio.Model.Appointment;

namespace Velvivio.Model.View
{
    public interface ICreateEventView : IView
    { 
        Task<bool> Initialize(ICalendarDate calendarDate);
    }
}
