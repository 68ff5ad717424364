/*
 * Appointment-added messages. The payload is an IEither holding either a full appointment model or
 * a tuple of report id, start date and end date. The callback also receives the sending
 * add-appointment view model, and unlike the customer service, binding takes no subscriber object.
 */
using System;
using Velvivio.Model.Appointment;
using Velvivio.Toolkit;

namespace Velvivio.ViewModel.Messaging.Appointment
{
	public interface IAppointmentMessagingService
	{
		void BindAppointmentAdded(
			Action<Velvivio.ViewModel.Appointment.IAddAppointmentViewModel, IEither<Velvivio.Model.Appointment.IAppointment, (Guid interventionReportId, DateTime startDate, DateTime endDate)>
		> callback);

		void OnAppointmentAdded(Velvivio.ViewModel.Appointment.IAddAppointmentViewModel sender, IEither<Velvivio.Model.Appointment.IAppointment, (Guid interventionReportId, DateTime startDate, DateTime endDate)> appointment);
	}
}
