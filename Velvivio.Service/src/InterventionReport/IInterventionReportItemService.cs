/*
 * Intervention report item handling: list by report id, a single fetch as either a string or the
 * item, creation, update, reorder, validation, deletion, and three builders for default items.
 * Reorder and Validate act on a whole item list for one report. Validate also takes an
 * IValidatorSummary.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Velvivio.Model.Appointment;
using Velvivio.Model.Intervention;
using Velvivio.Model.Intervention.Type;
using Velvivio.Model.InterventionReport.Item;
using Velvivio.Model.User;
using Velvivio.Model.UserSummary;
using Velvivio.Model.Validator;
using Velvivio.Toolkit;

namespace Velvivio.Service.InterventionReport
{
	public interface IInterventionReportItemService
	{
		Task<IList<IInterventionReportItem>> Get(Guid interventionReportId);
		Task<IEither<string, IInterventionReportItem>> GetItem(Guid interventionReportItemId);
		Task<bool> New(IInterventionReportItem item);
		Task<bool> Update(IInterventionReportItem item);
		Task<bool> Reorder(Guid interventionReportId, IList<IInterventionReportItem> items);
		Task<bool> Validate(Guid interventionReportId, IList<IInterventionReportItem> items, IValidatorSummary validator);
		Task<bool> Delete(IInterventionReportItem item);

		/// <summary>
		/// The labor and travel builders share one signature: users, appointments grouped by a Guid
		/// key, the intervention, its type and the current user.
		/// </summary>
		Task<bool> AddDefaultLaborPriceItems(Guid interventionReportId, IList<IUser> users, IEnumerable<IGrouping<Guid, IAppointment>> appointmentsByRepairmen,
			IIntervention intervention, IInterventionType interventionType, IUserSummary currentUser);

		Task<bool> AddDefaultTravelPackageItems(Guid interventionReportId, IList<IUser> users, IEnumerable<IGrouping<Guid, IAppointment>> appointmentsByRepairmen,
			IIntervention intervention, IInterventionType interventionType, IUserSummary currentUser);

		/// <summary>
		/// Takes the validator in place of the users, the grouped appointments and the intervention
		/// type.
		/// </summary>
		Task<bool> AddDefaultServiceDeliveryItem(Guid interventionReportId, IIntervention intervention, IUserSummary currentUser, IValidatorSummary validator);
	}
}
