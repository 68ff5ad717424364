/*
 * Code-behind for an attachment validation page: it builds the XAML controls, stores the injected
 * view model as the binding context and forwards the file path, name, picture flag and attachment
 * list to it.
 */
using System.Collections.Generic;
using Velvivio.Model.InterventionReport;
using Velvivio.Model.InterventionReport.Attachment;
using Velvivio.Model.View;
using Velvivio.ViewModel.InterventionReport.Attachment;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Velvivio.View.InterventionReport.Attachment
{
    public partial class InterventionReportAttachmentValidationView : ContentPage, IInterventionReportAttachmentValidationView
    {
        private readonly IInterventionReportAttachmentValidationViewModel _attachmentValidationViewModel;

        public InterventionReportAttachmentValidationView(IInterventionReportAttachmentValidationViewModel attachmentValidationViewModel)
        {
            InitializeComponent();
            _attachmentValidationViewModel = attachmentValidationViewModel;
            // Bindings declared in the page's XAML resolve against this view model.
            BindingContext = _attachmentValidationViewModel;
        }

        /// <summary>
        /// Passes every argument unchanged and in the same order, and the page keeps none of them
        /// itself.
        /// </summary>
        public void Initialize(string path, string name, bool isPicture, IList<IInterventionReportAttachmentInfo> attachments)
        {
            _attachmentValidationViewModel.Initialize(path, name, isPicture, attachments);
        }
    }
}
