/*
 * Asks the user to confirm a name for a new attachment file at Path before it is added to an
 * intervention. Initialize receives the file path, a proposed name and the existing attachments,
 * and it uses the file extension to decide whether the file is a picture. The confirm command is
 * enabled only while the trimmed name matches no existing name (ignoring case) and no action is
 * running. Confirming sets the busy flag and publishes the trimmed name through the messaging
 * service. Closing the popup deletes the file at Path.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using Velvivio.Model.Document.Attachment;
using Velvivio.Model.Intervention.Attachment;
using Velvivio.Toolkit.Command;
using Velvivio.Toolkit.Extensions;
using Velvivio.Toolkit.Helper;
using Velvivio.Toolkit.ViewModel;
using Velvivio.ViewModel.Messaging.Intervention.Attachment;
using Velvivio.ViewModel.Navigation;
using Xamarin.Forms;

namespace Velvivio.ViewModel.Intervention.Detail
{
    public class InterventionAttachmentValidationViewModel : ViewModelBase, IInterventionAttachmentValidationViewModel
    {
        private readonly IInterventionAttachmentMessagingService _attachmentMessagingService;
        private readonly INavigationManager _navigationManager;
        private IList<IInterventionAttachmentInfo> _attachments;
        private bool _isActionRunning;
        private bool _isPicture;
        private string _name;
        private string _path;

        public InterventionAttachmentValidationViewModel(IInterventionAttachmentMessagingService attachmentMessagingService, INavigationManager navigationManager)
        {
            _attachmentMessagingService = attachmentMessagingService;
            _navigationManager = navigationManager;

            _attachments = new List<IInterventionAttachmentInfo>();
            _isActionRunning = false;
            _isPicture = false;
            _name = string.Empty;
            _path = string.Empty;

            // A Xamarin.Forms Command is used, so re-evaluating its state requires the casts to
            // Command in the setters below.
            ConfirmNameCommand = new Command(Confirm, delegate { return !IsNameAlreadyUsed && !IsActionRunning; });
            ClosePopupCommand = new AsyncCommand(ClosePopup, delegate { return !IsActionRunning; });
        }

        public ICommand ConfirmNameCommand { get; }
        public IAsyncCommand ClosePopupCommand { get; }

        public void Initialize(string path, string name, IList<IInterventionAttachmentInfo> attachments)
        {
            _attachments = attachments;

            string extension = IOHelper.GetExtension(path);

            IsActionRunning = false;
            // A path with no extension is never treated as a picture; otherwise FileTypeHelper
            // maps the extension to a file type.
            IsPicture = !string.IsNullOrEmpty(extension) && FileTypeHelper.ToEnum(extension) == FileTypeEnum.Picture;
            // Name is set after _attachments is replaced, so IsNameAlreadyUsed is checked against
            // the new list.
            Name = name;
            Path = path;
        }

        public bool IsActionRunning
        {
            get => _isActionRunning;
            set
            {
                _isActionRunning = value;
                RaisePropertyChanged(nameof(IsActionRunning));
                (ConfirmNameCommand as Command)?.ChangeCanExecute();
                ClosePopupCommand?.ChangeCanExecute();
            }
        }

        public bool IsPicture
        {
            get => _isPicture;
            set
            {
                _isPicture = value;
                RaisePropertyChanged(nameof(IsPicture));
            }
        }

        public string Name
        {
            get => _name;
            set
            {
                _name = value.TryTrimStart();
                RaisePropertyChanged();
                RaisePropertyChanged(nameof(IsNameAlreadyUsed));
                (ConfirmNameCommand as Command)?.ChangeCanExecute();
            }
        }

        /// <summary>
        /// Unlike the details view model, no attachment is excluded, because the name belongs to a
        /// new file. The result is false when _attachments is null.
        /// </summary>
        public bool IsNameAlreadyUsed => _attachments?.FirstOrDefault(p => p.Name.TryTrim().Equals(Name.TryTrim(), StringComparison.InvariantCultureIgnoreCase)) != null;

        public string Path
        {
            get => _path;
            private set
            {
                _path = value;
                RaisePropertyChanged(nameof(Path));
            }
        }

        void Confirm()
        {
            // The busy flag stays set after confirming, which disables both commands; only
            // Initialize clears it.
            IsActionRunning = true;
            _attachmentMessagingService.OnAttachmentNameConfirmed(this, _name.TryTrim());
        }

        /// <summary>
        /// Closes the popup first and then deletes the file at Path, discarding the file that was
        /// not confirmed.
        /// </summary>
        async Task ClosePopup()
        {
            await _navigationManager.CloseLastPopupDisplayed();
            IOHelper.DeleteFile(Path);
        }
    }
}
