/*
 * A page for reordering an invoice's lines, with its view model as binding context. The invoice
 * id, the lines and the connected user all go to the view model through Initialize.
 */
using System.Collections.Generic;
using Velvivio.Model.Invoice.Item;
using Velvivio.Model.User;
using Velvivio.Model.View;
using Velvivio.ViewModel.Invoice.Item;
using Xamarin.Forms;
using Guid = System.Guid;

namespace Velvivio.View.Invoice.Item
{
    public partial class InvoiceReorderItemsView : ContentPage, IInvoiceReorderItemsView
    {
        private readonly IInvoiceReorderItemsViewModel _viewModel;

        public InvoiceReorderItemsView(IInvoiceReorderItemsViewModel viewModel)
        {
            InitializeComponent();
            _viewModel = viewModel;
            BindingContext = _viewModel;
        }

        /// <summary>
        /// Runs synchronously; the view model receives the list passed in.
        /// </summary>
        public void Initialize(Guid invoiceId, IList<IInvoiceItem> items, IUser connectedUser)
        {
            _viewModel.Initialize(invoiceId, items, connectedUser);
        }
    }
}
