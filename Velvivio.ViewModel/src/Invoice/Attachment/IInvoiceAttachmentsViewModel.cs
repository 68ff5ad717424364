/*
 * Attachment list for one invoice, loaded by invoice id, with read-only validated and permission
 * flags.
 */
using System;
using System.Threading.Tasks;
using Velvivio.Model.Invoice.Attachment;

namespace Velvivio.ViewModel.Invoice.Attachment
{
    public interface IInvoiceAttachmentsViewModel
    {
        Task Initialize(Guid invoiceId);

        bool IsValidated { get; }

        bool CanManageAttachments { get; }
    }
}
