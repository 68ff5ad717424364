/*
 * Appointment operations: reads by a list of ids or by intervention, lifecycle actions on an
 * intervention, and cache updates. Each lifecycle action resolves to a RequestResultEnum paired
 * with an IRight that can carry an InterventionConflictJson. BuildAppointment maps one
 * AppointmentRaw to an IAppointment without awaiting. The UpdateCache overloads accept either one
 * built appointment or a sequence of raw ones.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Velvivio.DataSource;
using Velvivio.Model.Appointment;
using Velvivio.Model.Appointment.Raw;
using Velvivio.Model.Intervention;
using Velvivio.Model.Intervention.Json;
using Velvivio.Toolkit;

namespace Velvivio.Service.Appointment
{
	public interface IAppointmentService
	{
		Task<IList<IAppointment>> Get(IEnumerable<string> appointmentsId);
		Task<IList<IAppointment>> GetFromIntervention(Guid interventionId);

		/// <summary>
		/// Returns a plain Task, so callers get no request result or conflict back, unlike the
		/// lifecycle actions below.
		/// </summary>
		Task CancelAllPlannedAppointmentsInCache(IIntervention intervention);

		/// <summary>
		/// New, Start, Suspend, Resume, End, Replace and Cancel all share this result shape, so a
		/// conflict can be handled the same way for each.
		/// </summary>
		Task<(RequestResultEnum requestResult, IRight<InterventionConflictJson> conflict)> New(IIntervention intervention, IAppointment appointment);
		Task<(RequestResultEnum requestResult, IRight<InterventionConflictJson> conflict)> Start(IIntervention intervention, Guid repairmanId, DateTime startDateTime);
		Task<(RequestResultEnum requestResult, IRight<InterventionConflictJson> conflict)> Suspend(IIntervention intervention, DateTime dateTime);
		Task<(RequestResultEnum requestResult, IRight<InterventionConflictJson> conflict)> Resume(IIntervention intervention, DateTime dateTime);
		Task<(RequestResultEnum requestResult, IRight<InterventionConflictJson> conflict)> End(IIntervention intervention, DateTime endDateTime);
		Task<(RequestResultEnum requestResult, IRight<InterventionConflictJson> conflict)> Replace(IIntervention intervention, IAppointment appointment);
		Task<(RequestResultEnum requestResult, IRight<InterventionConflictJson> conflict)> Cancel(IIntervention intervention);

		Task UpdateCache(IAppointment appointment);
		Task UpdateCache(IEnumerable<AppointmentRaw> appointments);
		
		IAppointment BuildAppointment(AppointmentRaw appointment);
	}
}
