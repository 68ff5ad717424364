/*
 * Creates an invoice attachment view model synchronously from its attachment model.
 */
using Velvivio.Model.Invoice.Attachment;
using Velvivio.ViewModel.Invoice.Attachment;

namespace Velvivio.ViewModel.Invoice.Factory
{
    public interface IInvoiceAttachmentViewModelFactory
    {
        IInvoiceAttachmentViewModel CreateViewModel(IInvoiceAttachmentInfo attachment);
    }
}
