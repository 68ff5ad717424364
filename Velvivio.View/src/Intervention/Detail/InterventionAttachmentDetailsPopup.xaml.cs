/*
 * Code-behind for a Xamarin.Forms page that shows the details of one intervention attachment. The
 * injected view model becomes the page's binding context. Initialization passes the attachment to
 * that view model and returns its CustomInitialization result unchanged.
 */
using Velvivio.Model.Intervention.Attachment;
using Velvivio.Model.View;
using Velvivio.Model.View.Popup;
using Velvivio.ViewModel.Intervention.Detail;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Velvivio.View.Intervention.Detail
{
    public partial class InterventionAttachmentDetailsPopup : ContentPage, IInterventionAttachmentDetailsPopup
    {
        private readonly IInterventionAttachmentDetailsViewModel _attachmentDetailsViewModel;
        public InterventionAttachmentDetailsPopup(IInterventionAttachmentDetailsViewModel attachmentDetailsViewModel)
        {
            InitializeComponent();
            _attachmentDetailsViewModel = attachmentDetailsViewModel;
            // The same instance is kept in the field, so Initialization acts on the object the
            // XAML bindings read from.
            BindingContext = _attachmentDetailsViewModel;
        }

        public CustomInitialization Initialization(IInterventionAttachmentInfo attachment)
        {
            return _attachmentDetailsViewModel.Initialization(attachment);
        }
    }
}
