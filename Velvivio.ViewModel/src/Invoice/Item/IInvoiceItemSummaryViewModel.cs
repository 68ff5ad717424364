/*
 * Invoice line summary with a replaceable item and read-only float totals, one before tax and one
 * for the tax.
 */
using Velvivio.Model.Invoice.Item;

namespace Velvivio.ViewModel.Invoice.Item
{
    public interface IInvoiceItemSummaryViewModel
    {
        IInvoiceItem Item { get; set; }

        float TotalPriceExcludingTax { get; }

        float TotalTax { get; }
    }
}
