/*
 * Creates a new InterventionReportItemSummaryViewModel on every call, passing the item, connected
 * user and both display flags through unchanged; the factory holds no state.
 */
using Velvivio.Model.InterventionReport.Item;
using Velvivio.Model.User;

namespace Velvivio.ViewModel.InterventionReport.Item.Factory
{
    public class InterventionReportItemSummaryViewModelFactory : IInterventionReportItemSummaryViewModelFactory
    {
        public IInterventionReportItemSummaryViewModel CreateViewModel(IInterventionReportItem interventionReportItem, IUser connectedUser, bool isMultiRepairmen, bool isDetailVisible)
        {
            return new InterventionReportItemSummaryViewModel(interventionReportItem, connectedUser, isMultiRepairmen, isDetailVisible);
        }
    }
}
