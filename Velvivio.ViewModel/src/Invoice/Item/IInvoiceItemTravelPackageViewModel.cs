namespace Velvivio.ViewModel.Invoice.Item
{
    /// <summary>
    /// Editor of a travel package line of an invoice.
    /// </summary>
    public interface IInvoiceItemTravelPackageViewModel : IInvoiceItemDetailViewModel
    {
    }
}
