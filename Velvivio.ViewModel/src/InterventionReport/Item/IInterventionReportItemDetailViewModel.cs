/*
 * Report line detail editor. Initialize takes no arguments, while Load and Reset both take the
 * item, a new-item flag, the modifier summary and a multi-repairmen flag.
 */
using Velvivio.Model.InterventionReport.Item;
using Velvivio.Model.UserSummary;

namespace Velvivio.ViewModel.InterventionReport.Item
{
	public interface IInterventionReportItemDetailViewModel
	{
		void Initialize();

		void Load(IInterventionReportItem item, bool isNewItem, IUserSummary modifier, bool isMultiRepairmen);

		void Reset(IInterventionReportItem item, bool isNewItem, IUserSummary modifier, bool isMultiRepairmen);
	}
}
