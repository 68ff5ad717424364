/*
 * Declares the remote calls for the appointments of an intervention: fetching appointments a page
 * at a time from a date, and creating, starting, suspending, resuming, ending, cancelling and
 * replacing one. Every call takes the server address. Each state change returns a request result
 * paired with an IRight whose type parameter is InterventionConflictJson.
 */
using System;
using System.Threading.Tasks;
using Velvivio.Model;
using Velvivio.Model.Appointment;
using Velvivio.Model.Appointment.Raw;
using Velvivio.Model.Intervention.Json;
using Velvivio.Toolkit;

namespace Velvivio.DataSource.Appointment
{
    public interface IAppointmentRequest
    {
        /// <summary>
        /// The page number and the start date choose which slice of appointments comes back,
        /// wrapped as PaginateData inside an IRight.
        /// </summary>
        Task<IRight<PaginateData<AppointmentRaw>>> Get(Uri serverUri, int page, DateTime fromDate);
        Task<(RequestResultEnum, IRight<InterventionConflictJson>)> New(Uri serverUri, Guid interventionId, IAppointment appointment);
        Task<(RequestResultEnum, IRight<InterventionConflictJson>)> Start(Uri serverUri, Guid interventionId, Guid appointmentId, Guid repairmanId, DateTime startDate);
        Task<(RequestResultEnum, IRight<InterventionConflictJson>)> Suspend(Uri serverUri, Guid interventionId, Guid appointmentId, DateTime dateTime);
        Task<(RequestResultEnum, IRight<InterventionConflictJson>)> Resume(Uri serverUri, Guid interventionId, Guid appointmentId, DateTime dateTime);
        Task<(RequestResultEnum, IRight<InterventionConflictJson>)> End(Uri serverUri, Guid interventionId, Guid appointmentId, DateTime endDate);
        Task<(RequestResultEnum, IRight<InterventionConflictJson>)> Cancel(Uri serverUri, Guid interventionId, Guid appointmentId);
        /// <summary>
        /// Takes the id of the appointment being replaced along with the new appointment.
        /// </summary>
        Task<(RequestResultEnum, IRight<InterventionConflictJson>)> Replace(Uri serverUri, Guid interventionId, Guid currentAppointmentId, IAppointment appointment);
    }
}
