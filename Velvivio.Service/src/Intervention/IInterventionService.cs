/*
 * The intervention service covers single reads, list queries for the task views, creation, status
 * transitions and text updates. Paged list queries take an IRight integer pair as the range. They
 * answer with either a string or a tuple of an isEnd flag and IScheduledTask items. Transitions
 * return a RequestResultEnum with an IRight<InterventionConflictJson>, the same shape the
 * appointment lifecycle calls use. Creation and text updates report only a bool.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Velvivio.DataSource;
using Velvivio.Model.Appointment;
using Velvivio.Model.Intervention;
using Velvivio.Model.Intervention.Json;
using Velvivio.Model.Intervention.Priority;
using Velvivio.Model.Intervention.Raw;
using Velvivio.Model.Intervention.Status;
using Velvivio.Model.Intervention.Type;
using Velvivio.Model.ScheduledTask;
using Velvivio.Model.User;
using Velvivio.Toolkit;

namespace Velvivio.Service.Intervention
{
	public interface IInterventionService
	{
		/// <summary>
		/// The includeAppointments flag is required here, unlike the calendar variant below, which
		/// takes only the id.
		/// </summary>
		Task<IEither<string, IIntervention>> Get(Guid interventionId, bool includeAppointments);
		/// <summary>
		/// The intervention a calendar entry shows, read from the cache without its appointment
		/// lists.
		/// </summary>
		Task<IEither<string, IIntervention>> GetForCalendarInterventionAppointment(Guid interventionId);
		/// <summary>
		/// Returns an IIntervention built from a conflict payload for the connected user;
		/// currentAppointmentId may be null.
		/// </summary>
		Task<IIntervention> GetFromConflict(IUser connectedUser, Guid? currentAppointmentId, InterventionConflictJson intervention);

		/// <summary>
		/// The only list query that takes no range, date, user or search argument.
		/// </summary>
		Task<IEither<string, (bool isEnd, IList<IScheduledTask> interventions)>> GetActiveInterventions();
		/// <summary>
		/// Takes a search string instead of a user or a date.
		/// </summary>
		Task<IEither<string, (bool isEnd, IList<IScheduledTask> interventions)>> GetToScheduleInterventions(IRight<Tuple<int, int>> range, string search);
		Task<IEither<string, (bool isEnd, IList<IScheduledTask> interventions)>> GetToDoInterventions(IUser connectedUser, DateTime date, IRight<Tuple<int, int>> range);
		Task<IEither<string, (bool isEnd, IList<IScheduledTask> interventions)>> GetWipInterventions(IUser connectedUser, IRight<Tuple<int, int>> range);
		Task<IEither<string, (bool isEnd, IList<IScheduledTask> interventions)>> GetDoneInterventions(IUser connectedUser, DateTime date, IRight<Tuple<int, int>> range);

		/// <summary>
		/// Status defaults to ToSchedule and priority to Normal when omitted. displayId is a string
		/// here, while GetNextDisplayId returns an int.
		/// </summary>
		Task<bool> New(Guid id, Guid clientId, Guid ownerId, string displayId, string customerRequests, string internalNotes, IInterventionTypeSelected type, bool isSmsNotificationEnabled, 
			bool isSynchronizationEnabled, InterventionStatusEnum status = InterventionStatusEnum.ToSchedule, InterventionPriorityEnum priority = InterventionPriorityEnum.Normal);

		/// <summary>
		/// NewPlan and NewStart each take an intervention and an appointment together, and they
		/// report only a bool, not a conflict.
		/// </summary>
		Task<bool> NewPlan(IIntervention intervention, IAppointment appointment, bool isSmsNotificationEnabled, bool isSynchronizationEnabled);

		Task<bool> NewStart(IIntervention intervention, IAppointment appointment, bool isSmsNotificationEnabled, bool isSynchronizationEnabled);
		/// <summary>
		/// From here through BackToPlanned, each call returns the request result together with an
		/// optional conflict.
		/// </summary>
		Task<(RequestResultEnum requestResult, IRight<InterventionConflictJson> conflict)> CreateAndStartAppointment(IIntervention intervention, IAppointment appointment);
		Task<(RequestResultEnum requestResult, IRight<InterventionConflictJson> conflict)> BecomesWaitingForPayment(IIntervention intervention, DateTime endDateTime);
		Task<(RequestResultEnum requestResult, IRight<InterventionConflictJson> conflict)> BecomesPaid(IIntervention intervention);
		/// <summary>
		/// Both contract flags are nullable, so a caller can leave either one unset.
		/// </summary>
		Task<(RequestResultEnum requestResult, IRight<InterventionConflictJson> conflict)> Cancel(IIntervention intervention, bool? extendDeadlineContract, bool? disableRelaunchContract);
		Task<(RequestResultEnum requestResult, IRight<InterventionConflictJson> conflict)> CancelAllAppointments(IIntervention intervention);
		/// <summary>
		/// The only transition that takes both an appointment and an end time.
		/// </summary>
		Task<(RequestResultEnum requestResult, IRight<InterventionConflictJson> conflict)> BackToPlanned(IIntervention intervention, IAppointment appointment, DateTime endDateTime);

		Task<bool> UpdateCustomerRequests(IIntervention intervention, string customerRequests);
		Task<bool> UpdateInternalNotes(IIntervention intervention, string internalNotes);
		/// <summary>
		/// Takes a single InterventionRaw, whereas the appointment and attachment caches accept
		/// sequences of raw rows.
		/// </summary>
		Task UpdateCache(InterventionRaw intervention);
		Task<int> GetNextDisplayId();
	}
}
