/*
 * Page that lists equipment marks for selection, backed by an injected view model that is also its
 * binding context. Initialize hands setup to the view model. A tapped list item is passed as a
 * string to SelectExistingMark.
 */
using Velvivio.Model.View;
using Velvivio.ViewModel.Customer.Equipment;

using Xamarin.Forms;
using Xamarin.Forms.Xaml;


namespace Velvivio.View.Customer.Equipment
{    
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class CustomerEquipmentMarkView : ContentPage, ICustomerEquipmentMarkView
    {
        private readonly ICustomerEquipmentMarkViewModel _customerEquipmentMarkViewModel;

        public CustomerEquipmentMarkView(ICustomerEquipmentMarkViewModel customerEquipmentMarkViewModel)
		{
			InitializeComponent ();      
            _customerEquipmentMarkViewModel = customerEquipmentMarkViewModel;
            // The XAML bindings on this page resolve against this view model.
            BindingContext = _customerEquipmentMarkViewModel;
		}

        public void Initialize()
        {
            _customerEquipmentMarkViewModel.Initialize();
        }

        /// <summary>
        /// Declared async void as an event handler, so nothing awaits it or sees its exceptions.
        /// </summary>
        private async void OnMarkTapped(object sender, ItemTappedEventArgs e)
        {
            // A null or non-string item ends the handler without a selection.
            if (!(e.Item is string mark))
                return;

            await _customerEquipmentMarkViewModel.SelectExistingMark(mark);
        }
    }
}
