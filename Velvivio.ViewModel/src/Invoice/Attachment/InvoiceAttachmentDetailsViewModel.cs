/*
 * Edits one invoice attachment's name, display type and appendix flag, and rejects a name that is
 * blank or already used by another attachment of the same invoice. Initialization loads the
 * invoice's attachments off the UI thread and then fills the bindable properties from the chosen
 * attachment. Save checks the name, updates the attachment through the service, regenerates the
 * invoice PDF and broadcasts the change. Both paths set IsActionRunning while they run, which
 * disables SaveCommand.
 */
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using Velvivio.Model.Document.Attachment;
using Velvivio.Model.Invoice.Attachment;
using Velvivio.Model.View;
using Velvivio.Resource;
using Velvivio.Service.Invoice;
using Velvivio.Service.Invoice.Attachment;
using Velvivio.Toolkit.Command;
using Velvivio.Toolkit.Extensions;
using Velvivio.Toolkit.UserMessage;
using Velvivio.Toolkit.ViewModel;
using Velvivio.ViewModel.Messaging.Invoice.Attachment;
using Xamarin.Essentials;
using Xamarin.Forms;

namespace Velvivio.ViewModel.Invoice.Attachment
{
    public class InvoiceAttachmentDetailsViewModel : ViewModelBase, IInvoiceAttachmentDetailsViewModel
    {
        private readonly IInvoiceService _invoiceService;
        private readonly IInvoiceAttachmentService _attachmentService;
        private readonly IInvoiceAttachmentMessagingService _attachmentMessagingService;
        private readonly IUserMessageManager _userMessageManager;

        private IInvoiceAttachmentInfo _attachment;
        private IList<IInvoiceAttachmentInfo> _attachments;
        private bool _isActionRunning;
        private string _name;
        private bool _isAddedInAppendix;
        private bool _canAddedInAppendix;
        private int _displayTypeSelectedIndex;
        /// <summary>
        /// Starts equal to _validFieldColor, so the name field shows no error color until
        /// Initialization switches it to Configuration.FieldColorError.
        /// </summary>
        private Color _invalidFieldColor;
        private readonly Color _validFieldColor;

        public InvoiceAttachmentDetailsViewModel(
            IInvoiceService invoiceService,
            IInvoiceAttachmentService attachmentService,
            IInvoiceAttachmentMessagingService attachmentMessagingService,
            IUserMessageManager userMessageManager)
        {
            _invoiceService = invoiceService;
            _attachmentService = attachmentService;
            _attachmentMessagingService = attachmentMessagingService;
            _userMessageManager = userMessageManager;

            // On a platform other than Android or iOS no case matches and _validFieldColor keeps
            // default(Color).
            switch (Device.RuntimePlatform)
            {
                case Device.Android:
                    _validFieldColor = new Label().BackgroundColor;
                    break;
                case Device.iOS:
                    _validFieldColor = Color.White;
                    break;
            }
            _invalidFieldColor = _validFieldColor;
            _attachments = new List<IInvoiceAttachmentInfo>();

            TapAppendixCommand = new Command(
                () =>
                {
                    IsAddedInAppendix = !IsAddedInAppendix;
                });
            // The IsActionRunning setter calls ChangeCanExecute, so this predicate is checked
            // again whenever a load or save starts or ends.
            SaveCommand = new AsyncCommand(Save, () => !IsActionRunning);
        }

        public ICommand TapAppendixCommand { get; }

        public IAsyncCommand SaveCommand { get; }

        public CustomInitialization Initialization(IInvoiceAttachmentInfo attachment)
        {
            return CustomInitialization.CreatePostInit(async () =>
            {
                IsActionRunning = true;
                try
                {
                    // _attachments and _attachment must be set before Name, because setting Name
                    // raises NameBackgroundColor, whose CanSave reads both fields.
                    IList<IInvoiceAttachmentInfo> attachments = await _attachmentService.Get(attachment.InvoiceId).RunOnThread();
                    _attachments = attachments;
                    _attachment = attachment;

                    _invalidFieldColor = Configuration.FieldColorError;
                    Name = attachment.Name;
                    IsAddedInAppendix = attachment.IsAddedInAppendix;
                    CanAddedInAppendix = FileTypeHelper.CanAddedInAppendix(attachment.FileType);
                    // The friendly name of the display type is looked up in DisplayTypes to get
                    // the picker index; for example, a name in the third entry gives 2, and a name
                    // that is not listed gives 0.
                    DisplayTypeSelectedIndex = AttachmentDisplayTypeHelper.DisplayTypes.Contains(attachment.DisplayType.GetFriendlyName())
                        ? AttachmentDisplayTypeHelper.DisplayTypes.IndexOf(attachment.DisplayType.GetFriendlyName())
                        : 0;
                }
                finally
                {
                    IsActionRunning = false;
                }
            });
        }

        public bool IsActionRunning
        {
            get => _isActionRunning;
            set
            {
                _isActionRunning = value;
                RaisePropertyChanged(nameof(IsActionRunning));
                // Lets the UI turn the save button on or off as soon as the running state changes.
                SaveCommand?.ChangeCanExecute();
            }
        }

        public string Name
        {
            get => _name;
            set
            {
                // Only leading whitespace is removed while typing; trailing whitespace stays until
                // Save trims the whole name.
                _name = value.TryTrimStart();
                RaisePropertyChanged(nameof(Name));
                // The background color depends on CanSave, which depends on Name, so it is raised
                // again here.
                RaisePropertyChanged(nameof(NameBackgroundColor));
            }
        }

        public bool IsAddedInAppendix
        {
            get => _isAddedInAppendix;
            set
            {
                _isAddedInAppendix = value; 
                RaisePropertyChanged(nameof(IsAddedInAppendix));
            }
        }

        public bool CanAddedInAppendix
        {
            get => _canAddedInAppendix;
            private set
            {
                _canAddedInAppendix = value;
                RaisePropertyChanged(nameof(CanAddedInAppendix));
            }
        }

        public int DisplayTypeSelectedIndex
        {
            get => _displayTypeSelectedIndex;
            set
            {
                // Any value above the last index falls back to 0; with three display types, 5
                // becomes 0.
                _displayTypeSelectedIndex = (value > AttachmentDisplayTypeHelper.DisplayTypes.Count - 1) ? 0 : value;
                RaisePropertyChanged(nameof(DisplayTypeSelectedIndex));
            }
        }

        // Background color
        public Color NameBackgroundColor => (CanSave) ? _validFieldColor : _invalidFieldColor;

        /// <summary>
        /// True only when the trimmed name is not empty and no other attachment has the same
        /// trimmed name, compared case-insensitively with invariant culture. The attachment's own
        /// entry is skipped by AttachmentId, so keeping its current name is valid, but "Receipt "
        /// is rejected when another attachment is named "receipt".
        /// </summary>
        private bool CanSave
        {
            get
            {
                if (string.IsNullOrEmpty(Name.TryTrim()))
                {
                    return false;
                }
                return _attachments.FirstOrDefault(a => a.AttachmentId != _attachment.AttachmentId
                     && a.Name.TryTrim().Equals(Name.TryTrim(), System.StringComparison.InvariantCultureIgnoreCase)) is null;
            }
        }

        private async Task Save()
        {
            if (!CanSave)
            {
                // Returns before IsActionRunning is set, so a rejected name leaves the command
                // state unchanged.
                _userMessageManager.Notifier.ShowSnackbar(AppResources.MissingFields);
                return;
            }

            IsActionRunning = true;
            try
            {
                AttachmentDisplayTypeEnum displayType = AttachmentDisplayTypeHelper.ConvertIndexToEnum(DisplayTypeSelectedIndex);
                // The name is saved trimmed at both ends, together with the display type from the
                // picker index.
                IInvoiceAttachmentInfo updatedAttachment = _attachment.Update(Name.TryTrim(), displayType, IsAddedInAppendix);
                if (await _attachmentService.Update(updatedAttachment).RunOnThread())
                {
                    // The PDF is rebuilt only after the update succeeds, and before listeners are
                    // told about the change.
                    await _invoiceService.GeneratePdf(updatedAttachment.InvoiceId).RunOnThread();

                    _attachmentMessagingService.OnAttachmentUpdated(this, updatedAttachment);
                    _userMessageManager.Notifier.ShowSnackbar(AppResources.ChangesSaved);
                }
                else
                {
                    _userMessageManager.Notifier.ShowSnackbar(AppResources.UnableEditAttachment);
                }
            }
            finally
            {
                // Runs even if the update or the PDF generation throws, so SaveCommand becomes
                // usable again.
                IsActionRunning = false;
            }
        }
    }
}
