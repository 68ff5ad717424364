/*
 * A page bound to an attachment-validation view model, to which it hands every Initialize argument
 * unchanged. It holds no logic of its own.
 */
using Velvivio.Model.Customer.Equipment;
using Velvivio.Model.View;
using Velvivio.Model.View.Popup;
using Velvivio.ViewModel.Customer.Equipment;
using System.Collections.Generic;
using Xamarin.Forms;

namespace Velvivio.View.Customer.Equipment
{
    public partial class CustomerEquipmentAttachmentValidationView : ContentPage, ICustomerEquipmentAttachmentValidationView, IPopup
    {
        private readonly ICustomerEquipmentAttachmentValidationViewModel _attachmentValidationViewModel;

        public CustomerEquipmentAttachmentValidationView(ICustomerEquipmentAttachmentValidationViewModel attachmentValidationViewModel)
        {
            InitializeComponent();

            _attachmentValidationViewModel = attachmentValidationViewModel;

            // XAML bindings resolve against this same injected view model instance.
            BindingContext = _attachmentValidationViewModel;
        }

        /// <summary>
        /// The arguments are passed through without checks, including showAsPopup.
        /// </summary>
        public void Initialize(string path, string name, IList<ICustomerEquipmentAttachmentInfo> attachments, bool showAsPopup)
        {
            _attachmentValidationViewModel.Initialize(path, name, attachments, showAsPopup);
        }
    }
}
