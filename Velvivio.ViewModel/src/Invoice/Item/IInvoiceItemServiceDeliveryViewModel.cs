namespace Velvivio.ViewModel.Invoice.Item
{
    /// <summary>
    /// Editor of a service delivery line of an invoice.
    /// </summary>
    public interface IInvoiceItemServiceDeliveryViewModel : IInvoiceItemDetailViewModel
    {
    }
}
