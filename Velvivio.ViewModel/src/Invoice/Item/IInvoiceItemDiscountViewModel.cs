namespace Velvivio.ViewModel.Invoice.Item
{
    /// <summary>
    /// Editor of the discount line of an invoice.
    /// </summary>
    public interface IInvoiceItemDiscountViewModel : IInvoiceItemDetailViewModel
    {
    }
}
