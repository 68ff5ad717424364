/*
 * Invoice attachment view model. DisplayAction takes the validated and manage-attachments flags
 * that the invoice attachments list exposes.
 */
using System.Threading.Tasks;
using Velvivio.Model.Invoice.Attachment;
using Velvivio.ViewModel.Attachment;

namespace Velvivio.ViewModel.Invoice.Attachment
{
    public interface IInvoiceAttachmentViewModel : IAttachmentViewModel
    {
        IInvoiceAttachmentInfo Attachment { get; }

        Task DisplayAction(bool isValidated, bool canManageAttachments);
    }
}
