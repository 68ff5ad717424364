/*
 * Builds the view's custom initialization for showing one intervention report attachment's
 * details.
 */
using Velvivio.Model.InterventionReport.Attachment;
using Velvivio.Model.View;

namespace Velvivio.ViewModel.InterventionReport.Attachment
{
    public interface IInterventionReportAttachmentDetailsViewModel
    {
        CustomInitialization Initialization(IInterventionReportAttachmentInfo attachment);
    }
}
