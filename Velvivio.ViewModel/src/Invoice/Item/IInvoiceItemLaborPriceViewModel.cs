namespace Velvivio.ViewModel.Invoice.Item
{
    /// <summary>
    /// Editor of a labour price line of an invoice.
    /// </summary>
    public interface IInvoiceItemLaborPriceViewModel : IInvoiceItemDetailViewModel
    {
    }
}
