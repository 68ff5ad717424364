/*
 * Backs the page where a newly captured attachment gets its final name before being saved.
 * Initialize loads the file path, the proposed name, the picture flag and the list of existing
 * attachments. Each change to Name re-checks that list and re-enables or blocks confirmation.
 * Confirm locks both commands and publishes the trimmed name through the attachment messaging
 * service, which the caller subscribed to before navigating here. Cancel goes back and deletes the
 * file at Path. Initialize must run before the duplicate check means anything, because it supplies
 * the list.
 */
using Velvivio.Model.InterventionReport.Attachment;
using Velvivio.Toolkit.Command;
using Velvivio.Toolkit.Extensions;
using Velvivio.Toolkit.Helper;
using Velvivio.Toolkit.ViewModel;
using Velvivio.ViewModel.Messaging.InterventionReport.Attachment;
using Velvivio.ViewModel.Navigation;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using System.Linq;
using System.Windows.Input;
using Xamarin.Forms;

namespace Velvivio.ViewModel.InterventionReport.Attachment
{
    public class InterventionReportAttachmentValidationViewModel : ViewModelBase, IInterventionReportAttachmentValidationViewModel
    {
        private readonly IInterventionReportAttachmentMessagingService _attachmentMessagingService;
        private readonly INavigationManager _navigationManager;

        private IList<IInterventionReportAttachmentInfo> _attachments;
        private bool _isActionRunning;
        private string _name;
        private string _path;
        private bool _isPicture;

        public InterventionReportAttachmentValidationViewModel(
            IInterventionReportAttachmentMessagingService attachmentMessagingService,
            INavigationManager navigationManager)
        {
            _attachmentMessagingService = attachmentMessagingService;
            _navigationManager = navigationManager;
            _attachments = new List<IInterventionReportAttachmentInfo>();

            _isActionRunning = false;
            _isPicture = false;
            _name = string.Empty;
            _path = string.Empty;

            // Confirm is allowed only while the name collides with no existing attachment and
            // nothing is running; the Name and IsActionRunning setters call ChangeCanExecute so
            // this predicate is re-evaluated.
            ConfirmNameCommand = new Command(Confirm, () => !IsNameAlreadyUsed && !IsActionRunning);
            CancelNameCommand = new AsyncCommand(Cancel, () => !IsActionRunning);
        }

        public ICommand ConfirmNameCommand { get; }

        public IAsyncCommand CancelNameCommand { get; }

        /// <summary>
        /// _attachments is assigned before Name because the Name setter raises IsNameAlreadyUsed,
        /// which reads that list; resetting IsActionRunning re-enables the commands on a reused
        /// instance.
        /// </summary>
        public void Initialize(string path, string name, bool isPicture, IList<IInterventionReportAttachmentInfo> attachments)
        {
            _attachments = attachments;

            IsActionRunning = false;
            IsPicture = isPicture;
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

                ConfirmNameCommand?.ChangeCanExecute();
                CancelNameCommand?.ChangeCanExecute();
            }
        }

        public string Name
        {
            get => _name;
            set
            {
                // The stored value passes through TryTrimStart, so the getter may not return
                // exactly what was assigned.
                _name = value.TryTrimStart();
                RaisePropertyChanged(nameof(Name));
                RaisePropertyChanged(nameof(IsNameAlreadyUsed));

                ConfirmNameCommand?.ChangeCanExecute();
            }
        }

        /// <summary>
        /// Both sides go through TryTrim and are compared with an invariant, case-insensitive
        /// match; a null list yields false, which leaves confirmation enabled.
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

        public bool IsPicture
        {
            get => _isPicture;
            private set
            {
                _isPicture = value;
                RaisePropertyChanged(nameof(IsPicture));
            }
        }

        private void Confirm()
        {
            // The flag is set before publishing so a second tap cannot send the name twice;
            // nothing here clears it again, only Initialize does.
            IsActionRunning = true;

            _attachmentMessagingService.OnAttachmentNameConfirmed(this, _name.TryTrim());
        }

        private async Task Cancel()
        {
            // The file is deleted only after navigating back has completed.
            await _navigationManager.ShowPrevious();

            IOHelper.DeleteFile(Path);
        }
    }
}
