/*
 * Relays the result of adding an appointment. OnAppointmentAdded sends it under one key, and
 * BindAppointmentAdded registers a callback under a static subscriber object shared by every
 * instance, first removing that subscriber's earlier handler. The argument is either an
 * appointment or a tuple of an intervention report id with start and end dates.
 */
using System;
using Velvivio.Toolkit;
using Velvivio.Toolkit.Messaging;
using Velvivio.ViewModel.Appointment;

namespace Velvivio.ViewModel.Messaging.Appointment
{
    /// <summary>
    /// One handler for the whole app; the latest bind wins and stays bound.
    /// </summary>
    public class AppointmentMessagingService : IAppointmentMessagingService
    {
        private static readonly object UniqueSubscriber = new object();

        private readonly IMessagingService _messagingService;

        public AppointmentMessagingService(IMessagingService messagingService) =>
            _messagingService = messagingService;

        public void BindAppointmentAdded(Action<IAddAppointmentViewModel, IEither<Model.Appointment.IAppointment, (Guid interventionReportId, DateTime startDate, DateTime endDate)>> callback)
        {
            // The tuple here omits the element names. Names are not part of a tuple's type, so
            // this subscription matches the named tuple that OnAppointmentAdded sends.
            _messagingService.Unsubscribe<IAddAppointmentViewModel, IEither<Model.Appointment.IAppointment, (Guid, DateTime, DateTime)>>(UniqueSubscriber, "ADD_APPOINTMENT");
            _messagingService.Subscribe<IAddAppointmentViewModel, IEither<Model.Appointment.IAppointment, (Guid, DateTime, DateTime)>>(UniqueSubscriber, "ADD_APPOINTMENT", (sender, arg) =>
            {
                callback?.Invoke(sender, arg);
            });
        }

        public void OnAppointmentAdded(IAddAppointmentViewModel sender, IEither<Model.Appointment.IAppointment, (Guid interventionReportId, DateTime startDate, DateTime endDate)> appointment) =>
            _messagingService.Send(sender, "ADD_APPOINTMENT", appointment);
    }
}
