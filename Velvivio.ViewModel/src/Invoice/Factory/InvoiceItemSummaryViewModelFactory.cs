/*
 * Creates invoice item summary view models by passing the item, the connected user and the
 * multi-repairmen and detail-visibility flags straight through to a new
 * InvoiceItemSummaryViewModel on each call.
 */
using Velvivio.Model.Invoice.Item;
using Velvivio.Model.User;
using Velvivio.ViewModel.Invoice.Item;

namespace Velvivio.ViewModel.Invoice.Factory
{

    /// <seealso cref = "IInvoiceItemSummaryViewModelFactory" />
    public class InvoiceItemSummaryViewModelFactory : IInvoiceItemSummaryViewModelFactory
    {
        /// <inheritdoc />
        public IInvoiceItemSummaryViewModel CreateViewModel(IInvoiceItem invoiceItem, IUser connectedUser, bool isMultiRepairmen, bool isDetailVisible)
        {
            return new InvoiceItemSummaryViewModel(invoiceItem, connectedUser, isMultiRepairmen, isDetailVisible);
        }
    }
}
