/*
 * Creates a summary view model for one invoice line from the item, the connected user, a
 * multi-repairmen flag and a detail-visibility flag.
 */
using Velvivio.Model.Invoice.Item;
using Velvivio.Model.User;
using Velvivio.ViewModel.Invoice.Item;

namespace Velvivio.ViewModel.Invoice.Factory
{
    public interface IInvoiceItemSummaryViewModelFactory
    {
        IInvoiceItemSummaryViewModel CreateViewModel(IInvoiceItem invoiceItem, IUser connectedUser, bool isMultiRepairmen, bool isDetailVisible);
    }
}
