/*
 * A Xamarin.Forms page showing one invoice attachment's details; an injected view model supplies
 * its data and serves as its binding context.
 */
using Velvivio.Model.Invoice.Attachment;
using Velvivio.Model.View;
using Velvivio.ViewModel.Invoice.Attachment;
using Xamarin.Forms;

namespace Velvivio.View.Invoice.Attachment
{
    public partial class InvoiceAttachmentDetailsView : ContentPage, IInvoiceAttachmentDetailsView
    {
        private readonly IInvoiceAttachmentDetailsViewModel _attachmentDetailsViewModel;

        public InvoiceAttachmentDetailsView(IInvoiceAttachmentDetailsViewModel attachmentDetailsViewModel)
        {
            this.InitializeComponent();

            _attachmentDetailsViewModel = attachmentDetailsViewModel;
            // Bindings declared in this page's XAML resolve against this view model.
            BindingContext = _attachmentDetailsViewModel;
        }

        public CustomInitialization Initialization(IInvoiceAttachmentInfo attachment)
        {
            // Passes the attachment to the view model unchanged and returns the view model's
            // result.
            return _attachmentDetailsViewModel.Initialization(attachment);
        }
    }
}
