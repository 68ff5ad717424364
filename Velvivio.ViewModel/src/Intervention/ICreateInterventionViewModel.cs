/*
 * Prepares creating an intervention for a customer and a calendar date. callbackGoToView is
 * optional and defaults to null, and the result is a boolean.
 */
using System;
using System.Threading.Tasks;
using Velvivio.Model.Appointment;
using Velvivio.Model.Customer;

namespace Velvivio.ViewModel.Intervention
{
	public interface ICreateInterventionViewModel
	{
		Task<bool> Initialize(ICustomerInfo customerSelected, ICalendarDate calendarDate, Func<Task> callbackGoToView = null);
	}
}
