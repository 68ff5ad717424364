namespace Velvivio.ViewModel.Invoice.Item
{
    /// <summary>
    /// Editor of a comment line of an invoice.
    /// </summary>
    public interface IInvoiceItemCommentViewModel : IInvoiceItemDetailViewModel
    {
    }
}
