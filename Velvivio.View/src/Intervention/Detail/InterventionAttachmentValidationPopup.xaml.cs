/*
 * Code-behind for a Xamarin.Forms page used to validate intervention attachments. The injected
 * view model is stored and set as the binding context. Initialize forwards a path, a name and the
 * attachment list to that view model.
 */
using System.Collections.Generic;
using Velvivio.Model.Intervention.Attachment;
using Velvivio.Model.View.Popup;
using Velvivio.ViewModel.Intervention.Detail;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Velvivio.View.Intervention.Detail
{
    public partial class InterventionAttachmentValidationPopup : ContentPage, IInterventionAttachmentValidationPopup
    {
        private readonly IInterventionAttachmentValidationViewModel _attachmentValidationViewModel;
        public InterventionAttachmentValidationPopup(IInterventionAttachmentValidationViewModel attachmentValidationViewModel)
        {
            InitializeComponent();
            _attachmentValidationViewModel = attachmentValidationViewModel;
            BindingContext = _attachmentValidationViewModel;
        }

        /// <summary>
        /// The arguments are passed through as given, with no checks here, so any handling of null
        /// or empty input is left to the view model.
        /// </summary>
        public void Initialize(string path, string name, IList<IInterventionAttachmentInfo> attachments)
        {
            _attachmentValidationViewModel.Initialize(path, name, attachments);
        }
    }
}
