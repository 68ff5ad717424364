/*
 * Creates a report attachment view model synchronously from its attachment model alone, with no
 * user or report.
 */
using Velvivio.Model.InterventionReport.Attachment;
using Velvivio.ViewModel.InterventionReport.Attachment;

namespace Velvivio.ViewModel.InterventionReport.Factory
{
    public interface IInterventionReportAttachmentViewModelFactory
    {
        IInterventionReportAttachmentViewModel CreateViewModel(IInterventionReportAttachmentInfo attachment);
    }
}
