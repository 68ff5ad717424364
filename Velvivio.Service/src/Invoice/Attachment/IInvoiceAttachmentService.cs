/*
 * Mirrors the intervention report attachment service for invoices. It lists by invoice id, gets
 * one by attachment id, saves, replaces from a Stream, creates, updates and deletes, and resolves
 * a FileInfo synchronously.
 */
using System;
using System.IO;
using System.Collections.Generic;
using System.Threading.Tasks;
using Velvivio.Model.Invoice.Attachment;
using Velvivio.Toolkit;

namespace Velvivio.Service.Invoice.Attachment {
  public interface IInvoiceAttachmentService {
    Task<IList<IInvoiceAttachmentInfo>> Get(Guid invoiceId);

    Task<IInvoiceAttachmentInfo> GetAttachment(Guid attachmentId);
    
    Task<IRight<string>> SaveAttachment(IInvoiceAttachmentInfo attachment);

    Task<bool> ReplaceAttachment(IInvoiceAttachmentInfo attachment, Stream content);

    Task<bool> New(IInvoiceAttachmentInfo attachment);

    Task<bool> Update(IInvoiceAttachmentInfo attachment);

    Task<bool> Delete(IInvoiceAttachmentInfo attachment);

    FileInfo GetFileInfo(IInvoiceAttachmentInfo attachment);
  }
}
