using System;
using Velvivio.Model.View;
using Velvivio.ViewModel.Customer.Details;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Velvivio.View.Customer.Details
{
    /// <summary>
    /// The customer card: creates a customer (empty id) or shows and edits an existing one. Its
    /// sections are the card subviews, which take this page's binding context.
    /// </summary>
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class CustomerCardView : ContentPage, ICustomerCardView
    {
        private readonly ICustomerCardViewModel _customerCardViewModel;

        public CustomerCardView(ICustomerCardViewModel customerCardViewModel)
        {
            InitializeComponent();

            _customerCardViewModel = customerCardViewModel;
            BindingContext = _customerCardViewModel;
        }

        /// <summary>
        /// Guid.Empty opens the card in create mode; the caller runs the returned initialization.
        /// </summary>
        public CustomInitialization Initialization(Guid customerId)
        {
            return _customerCardViewModel.Initialization(customerId);
        }
    }
}
