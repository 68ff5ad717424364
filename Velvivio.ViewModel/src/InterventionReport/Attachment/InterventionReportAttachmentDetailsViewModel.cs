/*
 * Backs a screen for editing one intervention report attachment: its name, its display type and
 * whether it goes in the appendix. Initialization loads every attachment of the same report and
 * copies the chosen attachment's values into bindable properties. The name is valid only when it
 * is non-blank and differs, case-insensitively after trimming, from every other attachment's name;
 * the name field's background colour follows that check. Save writes the changes, regenerates the
 * report PDF, broadcasts the update and reports the outcome in a snackbar, while IsActionRunning
 * keeps SaveCommand disabled.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using Velvivio.Model.Document.Attachment;
using Velvivio.Model.InterventionReport.Attachment;
using Velvivio.Model.View;
using Velvivio.Resource;
using Velvivio.Service.InterventionReport;
using Velvivio.Service.InterventionReport.Attachment;
using Velvivio.Toolkit.Command;
using Velvivio.Toolkit.Extensions;
using Velvivio.Toolkit.UserMessage;
using Velvivio.Toolkit.ViewModel;
using Velvivio.ViewModel.Messaging.InterventionReport.Attachment;
using Xamarin.Forms;

namespace Velvivio.ViewModel.InterventionReport.Attachment
{
    public class InterventionReportAttachmentDetailsViewModel : ViewModelBase, IInterventionReportAttachmentDetailsViewModel
    {
        #region Services

        private readonly IInterventionReportService _interventionReportService;
        private readonly IInterventionReportAttachmentService _attachmentService;
        private readonly IInterventionReportAttachmentMessagingService _attachmentMessagingService;
        private readonly IUserMessageManager _userMessageManager;

        #endregion Services


        #region Fields

        private IInterventionReportAttachmentInfo _attachment = null!;
        private IList<IInterventionReportAttachmentInfo> _attachments;
        private bool _isActionRunning;
        private string _name;
        private bool _isAddedInAppendix;
        private bool _canAddedInAppendix;
        private int _displayTypeSelectedIndex;
        private Color _invalidFieldColor;
        private readonly Color _validFieldColor;

        #endregion Fields

        public InterventionReportAttachmentDetailsViewModel(IInterventionReportService interventionReportService,
            IInterventionReportAttachmentService attachmentService,
            IInterventionReportAttachmentMessagingService attachmentMessagingService,
            IUserMessageManager userMessageManager)
        {
            _interventionReportService = interventionReportService;
            _attachmentService = attachmentService;
            _attachmentMessagingService = attachmentMessagingService;
            _userMessageManager = userMessageManager;
            // On any platform other than Android or iOS, the valid colour keeps its default value.
            switch (Device.RuntimePlatform)
            {
                case Device.Android:
                    _validFieldColor = new Label().BackgroundColor;
                    break;

                case Device.iOS:
                    _validFieldColor = Color.White;
                    break;
            }

            // Until Initialization runs, the invalid colour equals the valid one, so the name
            // field never shows the error colour before loading.
            _invalidFieldColor = _validFieldColor;

            // Starts empty so the duplicate check finds no match, and never reads the unset
            // _attachment, before loading.
            _attachments = new List<IInterventionReportAttachmentInfo>();
            TapAppendixCommand = new Command(() => IsAddedInAppendix = !IsAddedInAppendix);
            SaveCommand = new AsyncCommand(Save, () => !IsActionRunning);
        }


        #region Commands

        public ICommand TapAppendixCommand { get; }

        public IAsyncCommand SaveCommand { get; }

        #endregion Commands


        #region Initialization

        public CustomInitialization Initialization(IInterventionReportAttachmentInfo attachment)
        {
            // IsActionRunning stays true while the load runs, which disables Save.
            return CustomInitialization.CreatePostInit(async () =>
            {
                IsActionRunning = true;
                try
                {
                    var attachments = await _attachmentService.Get(attachment.InterventionReportId).RunOnThread();
                    // The sibling list, the attachment and the error colour are assigned before
                    // Name because Name's setter raises NameBackgroundColor, which reads all
                    // three.
                    _attachments = attachments;
                    _attachment = attachment;
                    _invalidFieldColor = Configuration.FieldColorError;
                    Name = attachment.Name;
                    IsAddedInAppendix = attachment.IsAddedInAppendix;
                    CanAddedInAppendix = FileTypeHelper.CanAddedInAppendix(attachment.FileType);
                    // Falls back to index 0 when the display type's friendly name is not in the
                    // list.
                    DisplayTypeSelectedIndex = AttachmentDisplayTypeHelper.DisplayTypes.Contains(attachment.DisplayType.GetFriendlyName()) ? AttachmentDisplayTypeHelper.DisplayTypes.IndexOf(attachment.DisplayType.GetFriendlyName()) : 0;
                }
                finally
                {
                    IsActionRunning = false;
                }
            });
        }

        #endregion Initialization

        #region Properties

        public bool IsActionRunning
        {
            get => _isActionRunning;
            set
            {
                _isActionRunning = value;
                RaisePropertyChanged(nameof(IsActionRunning));
                // Refreshes whether SaveCommand can run, so it is disabled while any load or save
                // is in progress.
                SaveCommand?.ChangeCanExecute();
            }
        }


        public string Name
        {
            get => _name;
            set
            {
                // Only leading whitespace is removed here; trailing whitespace is removed when the
                // name is compared or saved.
                _name = value.TryTrimStart();
                RaisePropertyChanged(nameof(Name));
                // The background colour is derived from the name's validity, so it must be re-read
                // after every edit.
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
                // Any index past the last entry resets to 0; for example, with three display
                // types, 3 becomes 0.
                _displayTypeSelectedIndex = value > AttachmentDisplayTypeHelper.DisplayTypes.Count - 1 ? 0 : value;
                RaisePropertyChanged(nameof(DisplayTypeSelectedIndex));
            }
        }

        public Color NameBackgroundColor => CanSave ? _validFieldColor : _invalidFieldColor;

        private bool CanSave
        {
            get
            {
                // A name of only spaces trims to empty and fails this check.
                if (string.IsNullOrEmpty(Name.TryTrim()))
                    return false;

                // The attachment being edited is skipped by its id. For example, a sibling named
                // "Photo " makes "photo" invalid, but keeping its own current name is allowed.
                return _attachments.FirstOrDefault(a =>
                    a.AttachmentId != _attachment.AttachmentId &&
                    a.Name.TryTrim()
                        .Equals(Name.TryTrim(), StringComparison.InvariantCultureIgnoreCase)) == null;
            }
        }

        #endregion Properties


        #region Methods

        private async Task Save()
        {
            // Ensure that we are able to save the attachment
            if (CanSave == false)
            {
                // Shown both for an empty name and for a duplicate name.
                _userMessageManager.Notifier.ShowSnackbar(AppResources.MissingFields);
                return;
            }

            IsActionRunning = true;
            try
            {
                var displayType = AttachmentDisplayTypeHelper.ConvertIndexToEnum(DisplayTypeSelectedIndex);

                // Try save attachment
                var updatedAttachment =
                    _attachment.Update(Name.TryTrim(), displayType, IsAddedInAppendix);

                // The PDF is regenerated and listeners are notified only when the service reports
                // success; a false result only shows an error snackbar.
                if (await _attachmentService.Update(updatedAttachment).RunOnThread() == true)
                {
                    await _interventionReportService.GeneratePdf(updatedAttachment.InterventionReportId).RunOnThread();
                    // Listeners get the updated attachment returned by Update, not the attachment
                    // loaded at initialization.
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
                // Runs even if the update or PDF generation throws, so the command is always
                // re-enabled.
                IsActionRunning = false;
            }
        }

        #endregion Methods
    }
}
