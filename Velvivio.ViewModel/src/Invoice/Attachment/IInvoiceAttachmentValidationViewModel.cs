/*
 * Prepares validation of an invoice attachment from a path, a name, a picture flag and the
 * existing attachments.
 */
using System.Collections.Generic;
using Velvivio.Model.Invoice.Attachment;

namespace Velvivio.ViewModel.Invoice.Attachment
{
    public interface IInvoiceAttachmentValidationViewModel
    {
        void Initialize(string path, string name, bool isPicture, IList<IInvoiceAttachmentInfo> attachments);
    }
}
