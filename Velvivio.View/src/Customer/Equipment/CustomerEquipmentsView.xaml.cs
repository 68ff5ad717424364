/*
 * Page showing a customer's equipment, with an injected view model as its binding context.
 * Initialization forwards a customer id to the view model and returns the view model's
 * CustomInitialization result. SetBadge turns an item count into the text the view model exposes
 * as CountEquipments.
 */
using System;

using Velvivio.Model.View;
using Velvivio.ViewModel.Customer.Equipment;

using Xamarin.Forms;
using Xamarin.Forms.Xaml;


namespace Velvivio.View.Customer.Equipment
{    
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class CustomerEquipmentsView : ContentPage, ICustomerEquipmentsView
    {
        private readonly ICustomerEquipmentsViewModel _customerEquipmentViewModel;

        public CustomerEquipmentsView(ICustomerEquipmentsViewModel customerEquipmentViewModel)
		{
			InitializeComponent ();      
            _customerEquipmentViewModel = customerEquipmentViewModel;
            BindingContext = _customerEquipmentViewModel;
		}

        public CustomInitialization Initialization(Guid customerId)
        {
            return _customerEquipmentViewModel.Initialization(customerId);
        }

        public void SetBadge(int count)
        {
            // Only positive counts are shown. For example, 3 becomes "3", while 0 or a negative
            // number becomes an empty string, so no badge text appears.
            _customerEquipmentViewModel.CountEquipments = count > 0 ? count.ToString() : string.Empty;
        }
    }
}
