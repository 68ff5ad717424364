/*
 * Set up with a file path, a name, a picture flag and the report's existing attachments.
 */
using System.Collections.Generic;
using Velvivio.Model.InterventionReport.Attachment;

namespace Velvivio.Model.View
{
    public interface IInterventionReportAttachmentValidationView : IView
    {
        void Initialize(string path, string name, bool isPicture, IList<IInterventionReportAttachmentInfo> attachments);
    }
}
