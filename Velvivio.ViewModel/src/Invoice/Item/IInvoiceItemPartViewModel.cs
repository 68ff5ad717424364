namespace Velvivio.ViewModel.Invoice.Item
{
    /// <summary>
    /// Editor of a part line of an invoice.
    /// </summary>
    public interface IInvoiceItemPartViewModel : IInvoiceItemDetailViewModel
    {
    }
}
