/*
 * A page that lists one invoice's attachments and, when a row is tapped, lets that attachment show
 * its actions. Whether the invoice is validated and whether attachments may be managed come from
 * the list view model.
 */
using System;
using System.Threading.Tasks;
using Velvivio.Model.View;
using Velvivio.ViewModel.Invoice.Attachment;
using Xamarin.Forms;

namespace Velvivio.View.Invoice.Attachment
{
    public partial class InvoiceAttachmentsView : ContentPage, IInvoiceAttachmentsView
	{
        private readonly IInvoiceAttachmentsViewModel _attachmentsViewModel;

        public InvoiceAttachmentsView(IInvoiceAttachmentsViewModel attachmentsViewModel)
        {
            InitializeComponent();
            _attachmentsViewModel = attachmentsViewModel;
            BindingContext = _attachmentsViewModel;
        }

        public Task Initialize(Guid invoiceId)
        {
            return _attachmentsViewModel.Initialize(invoiceId);
        }
        
        private async void OnAttachmentTapped(object sender, ItemTappedEventArgs e)
        {
            // Taps on items that are not attachment view models are ignored.
            if (!(e.Item is IInvoiceAttachmentViewModel attachment))
                return;
            
            // Both flags are read when the row is tapped, so the actions reflect the current state
            // of the list view model.
            await attachment.DisplayAction(_attachmentsViewModel.IsValidated, _attachmentsViewModel.CanManageAttachments);
            // The selection is cleared only after the action has completed.
            AttachmentsListView.SelectedItem = null;
        }
    }
}
