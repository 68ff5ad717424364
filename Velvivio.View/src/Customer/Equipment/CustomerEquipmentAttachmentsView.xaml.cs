/*
 * Shows the equipment attachments of one customer's equipment and binds the page to the injected
 * view model, which does all the loading. When a list item is tapped, the item's own view model
 * runs its action, and then the list selection is cleared.
 */
using System.Threading.Tasks;
using Velvivio.Model.View;
using Velvivio.Model.View.Popup;
using Velvivio.ViewModel.Customer.Equipment;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Velvivio.View.Customer.Equipment
{
    public partial class CustomerEquipmentAttachmentsView : ContentPage, ICustomerEquipmentAttachmentsView
    {
        private readonly ICustomerEquipmentAttachmentsViewModel _equipmentAttachmentsViewModel;

        public CustomerEquipmentAttachmentsView(ICustomerEquipmentAttachmentsViewModel equipmentAttachmentsViewModel)
        {
            InitializeComponent();

            _equipmentAttachmentsViewModel = equipmentAttachmentsViewModel;
            BindingContext = _equipmentAttachmentsViewModel;
        }

        /// <summary>
        /// Hands the customer and equipment ids to the view model, together with the flag for popup
        /// display, and completes when the view model's Initialize completes.
        /// </summary>
        public async Task Initialize(System.Guid customerId, System.Guid equipmentId, bool showAsPopup)
        {
            await _equipmentAttachmentsViewModel.Initialize(customerId, equipmentId, showAsPopup);
        }

        private async void OnPictureTapped(object sender, ItemTappedEventArgs e)
        {
            // Taps on items that are not attachment view models are ignored, and the selection is
            // left as it is.
            if (!(e.Item is ICustomerEquipmentAttachmentViewModel item))
            {
                return;
            }

            await item.DisplayAction();
            // The selection is cleared only after the action's task completes, so tapping the same
            // picture again raises a new tap.
            AttachmentsListView.SelectedItem = null;
        }
    }
}
