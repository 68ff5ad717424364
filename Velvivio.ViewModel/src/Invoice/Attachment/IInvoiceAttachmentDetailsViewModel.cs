/*
 * Builds the view's custom initialization for showing one invoice attachment's details.
 */
using Velvivio.Model.Invoice.Attachment;
using Velvivio.Model.View;

namespace Velvivio.ViewModel.Invoice.Attachment
{
    public interface IInvoiceAttachmentDetailsViewModel
    {
        CustomInitialization Initialization(IInvoiceAttachmentInfo attachment);
    }
}
