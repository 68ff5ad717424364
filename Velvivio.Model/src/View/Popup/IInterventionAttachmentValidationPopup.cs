/*
 * Set up with a file path, a name and existing attachments; unlike the report and invoice
 * versions, it takes no picture flag.
 */
using System.Collections.Generic;
using Velvivio.Model.Intervention.Attachment;

namespace Velvivio.Model.View.Popup
{
    public interface IInterventionAttachmentValidationPopup : IPopup
    {
        void Initialize(string path, string name, IList<IInterventionAttachmentInfo> attachments);
    }
}
