/*
 * Declares name-confirmed, updated and deleted pairs for invoice attachments. Each Bind Action
 * takes the same sender and payload types as its On method.
 */
using Velvivio.Model.Invoice.Attachment;
using Velvivio.ViewModel.Invoice.Attachment;
using System;

namespace Velvivio.ViewModel.Messaging.Invoice.Attachment
{
    public interface IInvoiceAttachmentMessagingService
    {
        /// <summary>
        /// Name confirmation carries a string name, while update and delete carry the attachment
        /// info.
        /// </summary>
        void BindAttachmentNameConfirmed(Action<IInvoiceAttachmentValidationViewModel, string> callback);
        void BindAttachmentUpdated(Action<IInvoiceAttachmentDetailsViewModel, IInvoiceAttachmentInfo> callback);
        void BindAttachmentDeleted(Action<IInvoiceAttachmentViewModel, IInvoiceAttachmentInfo> callback);

        void OnAttachmentNameConfirmed(IInvoiceAttachmentValidationViewModel sender, string attachmentName);
        void OnAttachmentUpdated(IInvoiceAttachmentDetailsViewModel sender, IInvoiceAttachmentInfo attachment);
        void OnAttachmentDeleted(IInvoiceAttachmentViewModel sender, IInvoiceAttachmentInfo attachment);
    }
}
