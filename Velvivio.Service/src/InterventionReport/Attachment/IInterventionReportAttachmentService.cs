/*
 * Attachment access for intervention reports: list them by report id, fetch one by attachment id,
 * and save, replace, add, update or delete IInterventionReportAttachmentInfo records.
 */
using System;
using System.IO;
using System.Collections.Generic;
using System.Threading.Tasks;
using Velvivio.Model.InterventionReport.Attachment;
using Velvivio.Toolkit;

namespace Velvivio.Service.InterventionReport.Attachment
{
  public interface IInterventionReportAttachmentService
  {
    Task<IList<IInterventionReportAttachmentInfo>> Get(Guid interventionReportId);
    
    Task<IInterventionReportAttachmentInfo> GetAttachment(Guid attachmentId);

    Task<IRight<string>> SaveAttachment(IInterventionReportAttachmentInfo attachment);

    /// <summary>
    /// Takes the replacement content as a Stream next to the record, while the other write methods
    /// take the record only.
    /// </summary>
    Task<bool> ReplaceAttachment(IInterventionReportAttachmentInfo attachment, Stream content);
    
    Task<bool> New(IInterventionReportAttachmentInfo attachment);

    Task<bool> Update(IInterventionReportAttachmentInfo attachment);
    
    Task<bool> Delete(IInterventionReportAttachmentInfo attachment);

    FileInfo GetFileInfo(IInterventionReportAttachmentInfo attachment);
  }
}
