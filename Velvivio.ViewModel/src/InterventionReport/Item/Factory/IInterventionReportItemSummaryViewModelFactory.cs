/*
 * Creates a summary view model for one report line from the item, the connected user, a
 * multi-repairmen flag and a detail-visibility flag.
 */
using Velvivio.Model.InterventionReport.Item;
using Velvivio.Model.User;
using Velvivio.ViewModel.InterventionReport.Item;

namespace Velvivio.ViewModel.InterventionReport.Item.Factory
{
	public interface IInterventionReportItemSummaryViewModelFactory
	{
		IInterventionReportItemSummaryViewModel CreateViewModel(IInterventionReportItem interventionReportItem, IUser connectedUser, bool isMultiRepairmen, bool isDetailVisible);
	}
}
