/*
 * Code-behind for the service delivery item page; it only loads the XAML layout.
 */
namespace Velvivio.View.Invoice;

public partial class InvoiceItemServiceDeliveryView 
{
    public InvoiceItemServiceDeliveryView() => InitializeComponent();
}
