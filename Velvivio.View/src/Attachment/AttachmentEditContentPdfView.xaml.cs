/*
 * Shows a PDF stream in a form-capable viewer and sends the edited document out through the
 * attachment messaging service. The post-init step initializes the view model and loads the stream
 * on a background task; the DocumentLoaded event then clears the loading and action flags. Any
 * form field change marks the view model as edited. Saving serializes the document off the UI
 * thread and either publishes it or shows an alert when nothing was produced. The owner is
 * expected to call Cleanup, which detaches handlers and disposes the viewer.
 */
using System.Threading.Tasks;
using Velvivio.Model.View;
using Velvivio.Model.View.Popup;
using Velvivio.Resource;
using Velvivio.Toolkit.Extensions;
using Velvivio.Toolkit.UserMessage;
using Velvivio.ViewModel.Attachment;
using Velvivio.ViewModel.Messaging.Attachment;
using Syncfusion.SfPdfViewer.XForms;
using System;
using System.IO;

namespace Velvivio.View.Attachment
{
    public partial class AttachmentEditContentPdfView : IAttachmentEditContentPdfView
    {
        private readonly IAttachmentEditContentPdfViewModel _viewModel;
        private readonly IAttachmentMessagingService _messagingService;
        private readonly IUserMessageManager _userMessageManager;

        public AttachmentEditContentPdfView(IAttachmentEditContentPdfViewModel viewModel, IAttachmentMessagingService messagingService, IUserMessageManager userMessageManager)
        {
            InitializeComponent();

            _viewModel = viewModel;
            _messagingService = messagingService;
            _userMessageManager = userMessageManager;

            BindingContext = _viewModel;
            PdfViewer.DocumentLoaded += DocumentLoaded;
            PdfViewer.FormFieldValueChanged += FormFieldValueChanged;
        }
                
        public CustomInitialization Initialization(Stream content, bool showAsPopup)
        {
            return CustomInitialization.CreatePostInit(async () =>
            {
                _viewModel.Initialize(showAsPopup);

                // Loading runs on the thread pool; the flags are reset only when DocumentLoaded
                // fires, not when this task completes.
                await Task.Run(() => PdfViewer.LoadDocument(content));
            });
        }

        public void Cleanup()
        {
            // The binding and handlers are removed before Unload and Dispose, so neither
            // view-model updates nor viewer events reach a disposed control.
            BindingContext = null;
            PdfViewer.FormFieldValueChanged -= FormFieldValueChanged;
            PdfViewer.DocumentLoaded -= DocumentLoaded;
            PdfViewer.Unload();
            PdfViewer.Dispose();
        }

        void DocumentLoaded(object sender, EventArgs args)
        {
            _viewModel.IsLoading = false;
            _viewModel.IsActionRunning = false;
        }

        void FormFieldValueChanged(object sender, FormFieldValueChangedEventArgs e)
        {
            _viewModel.IsEdited = true;
        }

        void ClearButtonClicked(object sender, EventArgs e)
        {
            // This clears the filled-in values but leaves IsEdited as it is.
            PdfViewer.ClearFormData(0);
        }

        async void SaveButtonClicked(object sender, EventArgs e)
        {
            // The flag is reset here only on the empty path; on success it stays set, and the
            // stream goes to subscribers of OnUpdateContent.
            _viewModel.IsActionRunning = true;

            var modifiedStream = await Task.Run(() => PdfViewer.SaveDocument());
            // An empty save result is treated as a failure and reported to the user instead of
            // being published.
            if (modifiedStream.IsEmpty())
            {
                _viewModel.IsActionRunning = false;
                await _userMessageManager.Dialog.DisplayAlert(AppResources.Attachment, AppResources.UnableGetModifiedAttachment, AppResources.Ok);
            }
            else
            {
                _messagingService.OnUpdateContent(this, modifiedStream);
            }
        }
    }
}
