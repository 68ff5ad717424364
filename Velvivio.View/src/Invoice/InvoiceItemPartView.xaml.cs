/*
 * Code-behind for the invoice part page that only loads its XAML layout.
 */
namespace Velvivio.View.Invoice;

public partial class InvoiceItemPartView 
{
    public InvoiceItemPartView() => InitializeComponent();
}
