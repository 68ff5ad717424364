/*
 * A page that lists an invoice's lines and passes each tapped line to the view model, which offers
 * actions for it. Initialize sends the invoice id and the view source on to the view model. The
 * three expander menus are set to open leftward.
 */
using System;
using System.Threading.Tasks;
using Velvivio.Model.Document;
using Velvivio.Model.View;
using Velvivio.ViewModel.Invoice.Item;
using Xamarin.Forms;

namespace Velvivio.View.Invoice.Item
{
    public partial class InvoiceItemsView : ContentPage, IInvoiceItemsView
    {
        private readonly IInvoiceItemsViewModel _itemsViewModel;

        public InvoiceItemsView(IInvoiceItemsViewModel itemsViewModel)
        {
            InitializeComponent();
            // Set after InitializeComponent, so these directions replace any set in the XAML.
            ExpanderLongMenu1.Direction = Xamarin.CommunityToolkit.UI.Views.ExpandDirection.Left;
            ExpanderLongMenu2.Direction = Xamarin.CommunityToolkit.UI.Views.ExpandDirection.Left;
            ExpanderShortMenu.Direction = Xamarin.CommunityToolkit.UI.Views.ExpandDirection.Left;
            
            _itemsViewModel = itemsViewModel;
            BindingContext = _itemsViewModel;
        }

        public Task Initialize(Guid invoiceId, ViewSourceEnum viewSource)
        {
            return _itemsViewModel.Initialize(invoiceId, viewSource);
        }

        private async void OnInvoiceItemTapped(object sender, ItemTappedEventArgs e)
        {
            // The tapped item is cast directly, so any item that is not a line summary view model
            // throws here.
            await _itemsViewModel.DisplayActionForLine((IInvoiceItemSummaryViewModel)e.Item);
            // The selection is cleared only after the line's action has finished.
            InvoicesList.SelectedItem = null;
        }
    }
}
