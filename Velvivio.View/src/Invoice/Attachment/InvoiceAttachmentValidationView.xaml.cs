/*
 * A Xamarin.Forms page for validating an invoice attachment; an injected view model holds its
 * state and serves as its binding context.
 */
using Velvivio.Model.Invoice.Attachment;
using Velvivio.Model.View;
using Velvivio.ViewModel.Invoice.Attachment;
using System.Collections.Generic;
using Xamarin.Forms;

namespace Velvivio.View.Invoice.Attachment
{
    public partial class InvoiceAttachmentValidationView : ContentPage, IInvoiceAttachmentValidationView
    {
        private readonly IInvoiceAttachmentValidationViewModel _attachmentValidationViewModel;

        public InvoiceAttachmentValidationView(IInvoiceAttachmentValidationViewModel attachmentValidationViewModel)
        {
            this.InitializeComponent();

            _attachmentValidationViewModel = attachmentValidationViewModel;
            // Bindings declared in this page's XAML resolve against this view model.
            BindingContext = _attachmentValidationViewModel;
        }

        public void Initialize(string path, string name, bool isPicture, IList<IInvoiceAttachmentInfo> attachments)
        {
            // Passes the path, name, picture flag and attachment list to the view model unchanged;
            // the page stores none of them itself.
            _attachmentValidationViewModel.Initialize(path, name, isPicture, attachments);
        }
    }
}
