/*
 * Page that lists equipment categories for selection, backed by an injected view model that is
 * also its binding context. Callers run Initialize so the view model can load its state. A tapped
 * list item is passed as a string to the view model's SelectExistingCategory.
 */
using Velvivio.ViewModel.Customer.Equipment;

using Xamarin.Forms;
using Xamarin.Forms.Xaml;

using Velvivio.Model.View;


namespace Velvivio.View.Customer.Equipment
{    
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class CustomerEquipmentCategoryView : ContentPage, ICustomerEquipmentCategoryView
    {
        private readonly ICustomerEquipmentCategoryViewModel _customerEquipmentCategoryViewModel;

        public CustomerEquipmentCategoryView(ICustomerEquipmentCategoryViewModel customerEquipmentCategoryViewModel)
		{
			InitializeComponent ();      
            _customerEquipmentCategoryViewModel = customerEquipmentCategoryViewModel;
            // The XAML bindings on this page resolve against this view model.
            BindingContext = _customerEquipmentCategoryViewModel;
		}

        public void Initialize()
        {
            _customerEquipmentCategoryViewModel.Initialize();
        }

        /// <summary>
        /// Declared async void because it is an event handler, so no caller awaits it or sees an
        /// exception from the awaited call.
        /// </summary>
        private async void OnCategoryTapped(object sender, ItemTappedEventArgs e)
        {
            // A null item or one that is not a string is ignored.
            if (!(e.Item is string category))
                return;

            await _customerEquipmentCategoryViewModel.SelectExistingCategory(category);
        }
    }
}
