/*
 * Code-behind for an attachment details page: it builds the XAML controls, stores the injected
 * view model as the binding context and hands attachment initialization to it.
 */
using System.Diagnostics.CodeAnalysis;
using Velvivio.Model.InterventionReport.Attachment;
using Velvivio.Model.View;
using Velvivio.ViewModel.InterventionReport.Attachment;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Velvivio.View.InterventionReport.Attachment
{
    public partial class InterventionReportAttachmentDetailsView : ContentPage, IInterventionReportAttachmentDetailsView
    {
        private readonly IInterventionReportAttachmentDetailsViewModel _attachmentDetailsViewModel;
        
        public InterventionReportAttachmentDetailsView(IInterventionReportAttachmentDetailsViewModel attachmentDetailsViewModel)
        {
            InitializeComponent();
            _attachmentDetailsViewModel = attachmentDetailsViewModel;
            // Bindings declared in the page's XAML resolve against this view model.
            BindingContext = _attachmentDetailsViewModel;
        }

        /// <summary>
        /// Returns the view model's CustomInitialization unchanged, since the page adds no logic of
        /// its own.
        /// </summary>
        public CustomInitialization Initialization(IInterventionReportAttachmentInfo attachment)
        {
            return _attachmentDetailsViewModel.Initialization(attachment);
        }
    }
}
