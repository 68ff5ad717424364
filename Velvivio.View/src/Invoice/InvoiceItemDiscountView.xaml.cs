/*
 * Code-behind for the invoice discount page that only loads its XAML layout.
 */
namespace Velvivio.View.Invoice;

public partial class InvoiceItemDiscountView
{
    public InvoiceItemDiscountView() => InitializeComponent();
}
