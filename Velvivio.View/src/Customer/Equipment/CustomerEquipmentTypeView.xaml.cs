/*
 * Page that lists equipment types for one mark, backed by an injected view model that is also its
 * binding context. Initialize passes the chosen mark's id and name to the view model. A tapped
 * list item is passed as a string to SelectExistingType.
 */
using System;

using Velvivio.Model.View;
using Velvivio.ViewModel.Customer.Equipment;

using Xamarin.Forms;
using Xamarin.Forms.Xaml;


namespace Velvivio.View.Customer.Equipment
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class CustomerEquipmentTypeView : ContentPage, ICustomerEquipmentTypeView
    {
        private readonly ICustomerEquipmentTypeViewModel _customerEquipmentTypeViewModel;

        public CustomerEquipmentTypeView(ICustomerEquipmentTypeViewModel customerEquipmentTypeViewModel)
        {
            InitializeComponent();
            _customerEquipmentTypeViewModel = customerEquipmentTypeViewModel;
            BindingContext = _customerEquipmentTypeViewModel;
        }

        /// <summary>
        /// Both arguments are forwarded unchanged; this page keeps no copy of the mark.
        /// </summary>
        public void Initialize(Guid markId, string markName)
        {
            _customerEquipmentTypeViewModel.Initialize(markId, markName);
        }

        /// <summary>
        /// Declared async void as an event handler, so no caller awaits it or sees its exceptions.
        /// </summary>
        private async void OnTypeTapped(object sender, ItemTappedEventArgs e)
        {
            // A null or non-string item is ignored.
            if (!(e.Item is string type))
                return;

            await _customerEquipmentTypeViewModel.SelectExistingType(type);
        }
    }
}
