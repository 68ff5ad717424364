/*
 * Groups one detail view model per report line type: labor price, part, travel package, comment
 * and service delivery. InitializeAllView takes no arguments, like the detail Initialize. LoadView
 * carries the same arguments as the detail Load, and ResetView adds the line type to the detail
 * Reset arguments.
 */
using Velvivio.Model.InterventionReport.Item;
using Velvivio.Model.InterventionReport.ItemType;
using Velvivio.Model.UserSummary;

namespace Velvivio.ViewModel.InterventionReport.Item.Manager
{
	public interface IInterventionReportItemViewModelManager
	{
		void LoadView(IInterventionReportItem item, bool isNewItem, IUserSummary modifier, bool isMultiRepairmen);

		void ResetView(IInterventionReportItem item, bool isNewItem, IUserSummary modifier, bool isMultiRepairmen, InterventionReportItemTypeEnum interventionReportItemTypeEnum);

		void InitializeAllView();

        IInterventionReportItemLaborPriceViewModel LaborPriceViewModel { get; }

        IInterventionReportItemPartViewModel PartViewModel { get; }

        IInterventionReportItemTravelPackageViewModel TravelPackageViewModel { get; }

        IInterventionReportItemCommentViewModel CommentViewModel { get; }

        IInterventionReportItemServiceDeliveryViewModel ServiceDeliveryViewModel { get; }
	}
}
