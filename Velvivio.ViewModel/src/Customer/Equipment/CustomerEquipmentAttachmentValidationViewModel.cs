/*
 * Holds the state of a screen where the user names an equipment attachment at a given path and
 * rejects names already present in a supplied list. Initialize loads the path, proposed name,
 * existing attachments and display mode. The Name, IsActionRunning and ShowAsPopup setters refresh
 * the commands' CanExecute. Confirm and both cancel commands report back only through the
 * messaging service, passing this instance as sender.
 */
using Velvivio.Model.Customer.Equipment;
using Velvivio.Toolkit.Extensions;
using Velvivio.Toolkit.ViewModel;
using Velvivio.ViewModel.Messaging.Customer.Equipment;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Input;
using Xamarin.Forms;

namespace Velvivio.ViewModel.Customer.Equipment
{
    public class CustomerEquipmentAttachmentValidationViewModel : ViewModelBase, ICustomerEquipmentAttachmentValidationViewModel
    {
        private readonly ICustomerEquipmentAttachmentMessagingService _equipmentAttachmentMessagingService;
        private IList<ICustomerEquipmentAttachmentInfo> _attachments;
        private bool _isActionRunning;
        private string _name;
        private string _path;
        private bool _showAsPopup;

        public CustomerEquipmentAttachmentValidationViewModel(
            ICustomerEquipmentAttachmentMessagingService equipmentAttachmentMessagingService
        )
        {
            _equipmentAttachmentMessagingService = equipmentAttachmentMessagingService;

            _attachments = new List<ICustomerEquipmentAttachmentInfo>();
            _isActionRunning = false;
            _name = string.Empty;
            _path = string.Empty;

            // Confirm is blocked while the name clashes or an action runs. Cancel and ClosePopup
            // run the same Cancel method but are mutually exclusive: one is enabled for inline
            // display, the other for popup display.
            ConfirmNameCommand = new Command(Confirm, () => !IsNameAlreadyUsed && !IsActionRunning);
            CancelNameCommand = new Command(Cancel, () => !ShowAsPopup && !IsActionRunning);
            ClosePopupCommand = new Command(Cancel, () => ShowAsPopup && !IsActionRunning);
        }

        #region -- Command interface --

        public ICommand ConfirmNameCommand { get; }

        public ICommand CancelNameCommand { get; }

        public ICommand ClosePopupCommand { get; }

        #endregion

        #region -- Public properties --

        /// <summary>
        /// The list is assigned before Name is set, so the Name setter's IsNameAlreadyUsed
        /// notification and ConfirmNameCommand refresh see the new attachments. Resetting
        /// IsActionRunning re-enables commands that an earlier Confirm disabled.
        /// </summary>
        public void Initialize(
            string path,
            string name,
            IList<ICustomerEquipmentAttachmentInfo> attachments,
            bool showAsPopup
        )
        {
            _attachments = attachments;
            IsActionRunning = false;
            Name = name;
            Path = path;
            ShowAsPopup = showAsPopup;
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
                ClosePopupCommand?.ChangeCanExecute();
            }
        }

        public string Name
        {
            get => _name;
            set
            {
                // Only leading whitespace is dropped as the user types, and TrimStart needs a
                // non-null string. Trailing whitespace stays until Confirm passes the name through
                // TryTrim.
                _name = value.TrimStart();
                RaisePropertyChanged(nameof(Name));
                RaisePropertyChanged(nameof(IsNameAlreadyUsed));
                ConfirmNameCommand?.ChangeCanExecute();
            }
        }

        /// <summary>
        /// Both sides are compared after TryTrim, ignoring case, so with an existing "Manual" the
        /// input "manual" counts as used. A null list makes the ?. chain compare null with default,
        /// which gives false.
        /// </summary>
        public bool IsNameAlreadyUsed =>
            _attachments?.FirstOrDefault(
                p => p.Name.TryTrim().Equals(Name.TryTrim(), StringComparison.InvariantCultureIgnoreCase)
            ) != default;

        public string Path
        {
            get => _path;
            private set
            {
                _path = value;
                RaisePropertyChanged(nameof(Path));
            }
        }

        public bool ShowAsPopup
        {
            get => _showAsPopup;
            private set
            {
                _showAsPopup = value;
                RaisePropertyChanged(nameof(ShowAsPopup));

                CancelNameCommand?.ChangeCanExecute();
                ClosePopupCommand?.ChangeCanExecute();
            }
        }

        #endregion

        #region -- Private helpers --

        private void Confirm()
        {
            // Disables all three commands. Nothing in this class sets the flag back; only
            // Initialize or an outside caller does.
            IsActionRunning = true;
            _equipmentAttachmentMessagingService.OnAttachmentNameConfirmed(this, _name.TryTrim());
        }

        private void Cancel()
        {
            _equipmentAttachmentMessagingService.OnAttachmentNameCancelled(this);
        }

        #endregion
    }
}
