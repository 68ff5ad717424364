/*
 * Code-behind for the travel package item page; it only loads the XAML layout.
 */
namespace Velvivio.View.Invoice;

public partial class InvoiceItemTravelPackageView
{
    public InvoiceItemTravelPackageView() => InitializeComponent();
}
