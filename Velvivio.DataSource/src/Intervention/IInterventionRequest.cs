using System;
using System.Threading.Tasks;
using Velvivio.Model;
using Velvivio.Model.Appointment;
using Velvivio.Model.Intervention;
using Velvivio.Model.Intervention.Json;
using Velvivio.Toolkit;

namespace Velvivio.DataSource.Intervention
{
    /// <summary>
    /// Request about intervention
    /// </summary>
    public interface IInterventionRequest
    {
        /// <summary>
        /// Get interventions
        /// </summary>
        /// <param name="serverUri">The server uri</param>
        /// <param name="page">The page</param>
        /// <param name="fromDate">From what date</param>
        /// <returns>Interventions</returns>
        Task<IRight<PaginateData<InterventionJson>>> Get(Uri serverUri, int page, DateTime fromDate);

        /// <summary>
        /// Update the given intervention
        /// </summary>
        /// <param name="serverUri">The server uri</param>
        /// <param name="interventionToUpdate">The intervention to update</param>
        /// <returns>True if update done with  success</returns>
        Task<bool> Update(Uri serverUri, IInterventionToUpdate interventionToUpdate);
        
        /// <summary>
        /// Create a new intervention
        /// </summary>
        /// <param name="serverUri">The server uri</param>
        /// <param name="interventionToCreate">The intervention to create</param>
        /// <returns>True if create done with  success</returns>
        Task<bool> New(Uri serverUri, IInterventionToCreate interventionToCreate);

        /// <summary>
        /// Add a new appointment to the given intervention
        /// </summary>
        /// <param name="serverUri">The server uri</param>
        /// <param name="intervention">The intervention</param>
        /// <param name="appointment">The appointment</param>
        /// <param name="isSmsNotificationEnabled">The is sms notification enabled flag</param>
        /// <param name="isSynchronizationEnabled">The is synchronization enabled flag</param>
        /// <returns>True if create done with success</returns>
        Task<bool> NewPlan(Uri serverUri, IIntervention intervention, IAppointment appointment,
            bool isSmsNotificationEnabled, bool isSynchronizationEnabled);
        
        /// <summary>
        /// Create a new appointment to the given intervention BUT in end datetime in UTC!
        /// </summary>
        /// <param name="serverUri">The server uri</param>
        /// <param name="intervention">The intervention</param>
        /// <param name="appointment">The appointment</param>
        /// <param name="isSmsNotificationEnabled">The is sms notification enabled flag</param>
        /// <param name="isSynchronizationEnabled">The is synchronization enabled flag</param>
        /// <returns>True if create done with success</returns>
        Task<bool> NewStart(Uri serverUri, IIntervention intervention, IAppointment appointment,
            bool isSmsNotificationEnabled, bool isSynchronizationEnabled);
        
        /// <summary>
        /// Change the status base on the "Waiting for payment" process
        /// </summary>
        /// <param name="serverUri">The server uri</param>
        /// <param name="intervention">The intervention</param>
        /// <param name="endDateTime">The end datetime for the appointment of type "planned"</param>
        /// <returns>False and conflicts if one exist, True otherwise</returns>
        Task<(RequestResultEnum result, IRight<InterventionConflictJson> conflictJson)> WaitingForPayment(Uri serverUri, IIntervention intervention, DateTime endDateTime);
        
        /// <summary>
        /// Change the status base on the "Waiting for payment" process
        /// </summary>
        /// <param name="serverUri">The server uri</param>
        /// <param name="interventionId">The intervention id</param>
        /// <param name="customerId">The customer id</param>
        /// <returns>False and conflicts if one exist, True otherwise</returns>
        Task<(RequestResultEnum result, IRight<InterventionConflictJson> conflictJson)> WaitingForPayment(Uri serverUri, Guid interventionId, Guid customerId);

        /// <summary>
        /// Change the status base on the "Paid" process
        /// </summary>
        /// <param name="serverUri">The server uri</param>
        /// <param name="intervention">The intervention</param>
        /// <returns>False and conflicts if one exist, True otherwise</returns>
        Task<(RequestResultEnum result, IRight<InterventionConflictJson> conflictJson)> Paid(Uri serverUri, IIntervention intervention);

        /// <summary>
        /// Change the status base on the "Cancel all appointments" process
        /// </summary>
        /// <param name="serverUri">The server uri</param>
        /// <param name="intervention">The intervention</param>
        /// <returns>False and conflicts if one exist, True otherwise</returns>
        Task<(RequestResultEnum result, IRight<InterventionConflictJson> conflictJson)> CancelAllAppointments(Uri serverUri,
            IIntervention intervention);

        /// <summary>
        /// Change the status base on the "Back to plan" process
        /// </summary>
        /// <param name="serverUri">The server uri</param>
        /// <param name="intervention">The intervention</param>
        /// <param name="appointment">The appointment of type "cancelled" to return at planned</param>
        /// <param name="endDateTime">The end datetime for the appointment of type "planned"</param>
        /// <returns>False and conflicts if one exist, True otherwise</returns>
        Task<(RequestResultEnum result, IRight<InterventionConflictJson> conflictJson)> BackToPlan(Uri serverUri, IIntervention intervention, IAppointment appointment,
            DateTime endDateTime);

        /// <summary>
        /// Change the status base on the "Start to schedule" process
        /// </summary>
        /// <param name="serverUri">The server uri</param>
        /// <param name="intervention">The intervention</param>
        /// <param name="appointment">The appointment of type "open" to address to repairman</param>
        /// <returns>False and conflicts if one exist, True otherwise</returns>
        Task<(RequestResultEnum result, IRight<InterventionConflictJson> conflictJson)> StartToSchedule(Uri serverUri, IIntervention intervention,
            IAppointment appointment);

        /// <summary>
        /// Cancel the given intervention
        /// </summary>
        /// <param name="serverUri">The server uri</param>
        /// <param name="intervention">The intervention</param>
        /// <param name="extendDeadlineContract">Extend the deadline of contract</param>
        /// <param name="disableRelaunchContract">Disable relaunch of contract</param>
        /// <returns>False and conflicts if one exist, True otherwise</returns>
        Task<(RequestResultEnum result, IRight<InterventionConflictJson> conflictJson)> Cancel(Uri serverUri, IIntervention intervention,
            bool? extendDeadlineContract, bool? disableRelaunchContract);
    }
}
