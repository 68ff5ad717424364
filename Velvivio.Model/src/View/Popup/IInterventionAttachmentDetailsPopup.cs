/*
 * An intervention attachment details popup set up from the attachment's info.
 */
using Velvivio.Model.Intervention.Attachment;

namespace Velvivio.Model.View.Popup
{
    public interface IInterventionAttachmentDetailsPopup : IPopup
    {
        CustomInitialization Initialization(IInterventionAttachmentInfo attachment);
    }
}
