/*
 * Prepares validation of a report attachment from a path and name, a picture flag and the existing
 * attachments. Unlike the equipment version, it takes no popup flag.
 */
using System.Collections.Generic;
using Velvivio.Model.InterventionReport.Attachment;

namespace Velvivio.ViewModel.InterventionReport.Attachment
{
    public interface IInterventionReportAttachmentValidationViewModel
    {
        void Initialize(string path, string name, bool isPicture, IList<IInterventionReportAttachmentInfo> attachments);
    }
}
