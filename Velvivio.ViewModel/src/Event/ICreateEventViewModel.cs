/*
 * Prepares creating an event for a calendar date and returns a boolean result.
 */
using System.Threading.Tasks;
using Velvivio.Model.Appointment;

namespace Velvivio.ViewModel.Event
{
	public interface ICreateEventViewModel
	{
		Task<bool> Initialize(ICalendarDate calendarDate);
	}
}
