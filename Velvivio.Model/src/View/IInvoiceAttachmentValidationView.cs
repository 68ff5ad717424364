/*
 * Set up with a file path, a name, a picture flag and the invoice's existing attachments.
 */
using System.Collections.Generic;
using Velvivio.Model.Invoice.Attachment;

namespace Velvivio.Model.View
{
    public interface IInvoiceAttachmentValidationView : IView
    {
        void Initialize(string path, string name, bool isPicture, IList<IInvoiceAttachmentInfo> attachments);
    }
}
