/*
 * Shows one intervention report attachment and is set up from its info object.
 */
using Velvivio.Model.InterventionReport.Attachment;

namespace Velvivio.Model.View
{
    public interface IInterventionReportAttachmentDetailsView : IView
    {
        CustomInitialization Initialization(IInterventionReportAttachmentInfo attachment);
    }
}
