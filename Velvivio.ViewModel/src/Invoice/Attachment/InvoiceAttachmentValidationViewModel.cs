/*
 * Backs the page where a user confirms or cancels the name of a newly captured or picked
 * attachment. Initialize loads the file path, a proposed name, a picture flag and the invoice's
 * existing attachments, and the edited name is checked against those attachments. Confirm
 * publishes the chosen name through the attachment messaging service, where a handler bound
 * elsewhere stores the attachment. Cancel steps back one page and deletes the file at Path.
 */
using Velvivio.ViewModel.Messaging.Invoice.Attachment;
using System.Linq;
using Velvivio.Model.Invoice.Attachment;
using System.Windows.Input;
using System.Threading.Tasks;
using System;
using System.Collections.Generic;
using Velvivio.ViewModel.Navigation;
using Velvivio.Toolkit.Helper;
using Velvivio.Toolkit.Extensions;

namespace Velvivio.ViewModel.Invoice.Attachment
{
    public class InvoiceAttachmentValidationViewModel : Toolkit.ViewModel.ViewModelBase, IInvoiceAttachmentValidationViewModel
    {
        private readonly IInvoiceAttachmentMessagingService _attachmentMessagingService;
        private readonly INavigationManager _navigationManager;

        private IList<IInvoiceAttachmentInfo> _attachments;
        private bool _isActionRunning;
        private string _name;
        private string _path;
        private bool _isPicture;

        public InvoiceAttachmentValidationViewModel(IInvoiceAttachmentMessagingService attachmentMessagingService, INavigationManager navigationManager)
        {
            _attachmentMessagingService = attachmentMessagingService;
            _navigationManager = navigationManager;
            _attachments = new List<IInvoiceAttachmentInfo>();
            _isActionRunning = false;
            _isPicture = false;
            _name = string.Empty;
            _path = string.Empty;

            // Confirm is allowed only while the name clashes with no existing attachment and no
            // action is running; the Name and IsActionRunning setters call ChangeCanExecute so
            // this predicate is evaluated again.
            ConfirmNameCommand = new Xamarin.Forms.Command(Confirm, () => !IsNameAlreadyUsed && !IsActionRunning);
            CancelNameCommand = new Toolkit.Command.AsyncCommand(Cancel, () => !IsActionRunning);
        }

        public ICommand ConfirmNameCommand { get; }

        public Toolkit.Command.IAsyncCommand CancelNameCommand { get; }

        /// <summary>
        /// The list is assigned before Name so that the IsNameAlreadyUsed notification raised by
        /// the Name setter is computed against the new attachments, not the previous ones;
        /// IsActionRunning is reset because Confirm leaves it true.
        /// </summary>
        public void Initialize(string path, string name, bool isPicture, IList<IInvoiceAttachmentInfo> attachments)
        {
            _attachments = attachments;
            IsActionRunning = false;
            IsPicture = isPicture;
            Name = name;
            Path = path;
        }

        public bool IsActionRunning
        {
            get { return _isActionRunning; }
            set
            {
                _isActionRunning = value;
                RaisePropertyChanged(nameof(IsActionRunning));
                (ConfirmNameCommand as Xamarin.Forms.Command)?.ChangeCanExecute();
                CancelNameCommand?.ChangeCanExecute();
            }
        }

        public string Name
        {
            get { return _name; }
            set
            {
                _name = value.TryTrimStart();
                RaisePropertyChanged(nameof(Name));
                RaisePropertyChanged(nameof(IsNameAlreadyUsed));
                (ConfirmNameCommand as Xamarin.Forms.Command)?.ChangeCanExecute();
            }
        }

        /// <summary>
        /// Both names go through TryTrim and are compared case-insensitively under the invariant
        /// culture, so with an existing attachment called Invoice, typing INVOICE makes this true
        /// and disables ConfirmNameCommand; a null list yields false.
        /// </summary>
        public bool IsNameAlreadyUsed => _attachments?.FirstOrDefault(p => p.Name.TryTrim().Equals(Name.TryTrim(), StringComparison.InvariantCultureIgnoreCase)) != null;


        public string Path
        {
            get { return _path; }
            private set
            {
                _path = value;
                RaisePropertyChanged(nameof(Path));
            }
        }

        public bool IsPicture
        {
            get { return _isPicture; }
            private set
            {
                _isPicture = value;
                RaisePropertyChanged(nameof(IsPicture));
            }
        }

        private void Confirm()
        {
            // Disables both commands so a second tap cannot publish the name twice; it stays true
            // until the next Initialize.
            IsActionRunning = true;
            _attachmentMessagingService.OnAttachmentNameConfirmed(this, _name.TryTrim());
        }

        private async Task Cancel()
        {
            // The file at Path is deleted only after the navigation back has completed.
            await _navigationManager.ShowPrevious(1);
            Path.DeleteFile();
        }
    }
}
