/*
 * Shows one invoice attachment and is set up from its info object.
 */
using Velvivio.Model.Invoice.Attachment;

namespace Velvivio.Model.View
{
    public interface IInvoiceAttachmentDetailsView : IView
    {
        CustomInitialization Initialization(IInvoiceAttachmentInfo attachment);
    }
}
