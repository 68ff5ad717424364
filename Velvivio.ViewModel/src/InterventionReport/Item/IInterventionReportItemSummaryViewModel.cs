/*
 * Report line summary whose item model can be read and replaced.
 */
using Velvivio.Model.InterventionReport.Item;

namespace Velvivio.ViewModel.InterventionReport.Item
{
    public interface IInterventionReportItemSummaryViewModel
    {
        IInterventionReportItem Item { get; set; }
    }
}
