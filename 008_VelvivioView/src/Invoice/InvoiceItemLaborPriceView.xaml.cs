namespace Velvivio.View.Invoice;

public partial class InvoiceItemLaborPriceView
{
    /// <summary>
    /// Layout and bindings live in the XAML; this only loads them.
    /// </summary>
    public InvoiceItemLaborPriceView() => InitializeComponent();
}
