/*
 * Declares the calendar screen's contract. Three events tell a view that the scheduled tasks
 * changed, that a new date was selected, or that it should go to the current time. The load
 * methods fetch a week, a month or several months around a given date.
 */
using System;
using System.Threading.Tasks;
using Velvivio.Model.Appointment;
using Velvivio.Model.EventArgs;
using Velvivio.Model.Intervention;
using Telerik.XamarinForms.Input;
using Xamarin.Forms;

namespace Velvivio.ViewModel.Appointment
{
	public interface IAppointmentViewModel
	{
		event EventHandler<CalendarScheduledTasksEventArgs> CalendarScheduledTasksChanged;

		event EventHandler<DateChangedEventArgs> SelectedDateChanged;

		event EventHandler<System.EventArgs> GoToTimeNow;

		Task LoadDataWeek(DateTime date);

		Task LoadDataMonth(DateTime date);

		Task LoadDataMonths(DateTime date);

		DateTime? SelectedDate { get; }

		CalendarViewMode ViewMode { get; set; }

		Task Initialize();

		/// <summary>
		/// This entry point takes the intervention, an existing appointment to update, and two
		/// flags that choose what is shown.
		/// </summary>
		Task InitializeForIntervention(IIntervention intervention, Model.Appointment.IAppointment appointmentToUpdate, bool showCurrentIntervention, bool showAppointmentIsInParameter);

		Task InitializeForEvent();
	}
}
