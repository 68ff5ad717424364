namespace Velvivio.View.Invoice;

public partial class InvoiceItemLaborPriceView
{
    /// <summary>
    /// Layout and bindings live in the XAML; this only loads them.
    /// </summary>
    public InvoiceItemLaborPriceView() => InitializeComponent();

    /// <summary>
    /// Runs after the button's command; hiding the fields writes IsOpen back through its binding.
    /// </summary>
    private void CloseTimeSpentPicker(object sender, System.EventArgs e) => TimeSpentPicker.IsVisible = false;
}
