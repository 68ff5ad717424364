/*
 * A view for creating an intervention from a selected customer and a calendar date. The callback
 * defaults to null, so callers may omit it.
 */
using System.Threading.Tasks;
using Velvivio.Model.Appointment;
using Velvivio.Model.Customer;

namespace Velvivio.Model.View
{
    public interface ICreateInterventionView : IView
    {
        Task<bool> Initialize(ICustomerInfo customerSelected,
                              ICalendarDate calendarDate, 
                              System.Func<Task> callbackGoToView = null);
    }
}
