using Xamarin.Forms;

namespace Velvivio.View.InterventionReport
{
    public partial class InterventionReportItemLaborPriceView
    {
        /// <summary>
        /// Only loads the XAML, where the layout and bindings live.
        /// </summary>
        public InterventionReportItemLaborPriceView()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Runs after the button's command; hiding the fields writes IsOpen back through its binding.
        /// </summary>
        private void CloseTimeSpentPicker(object sender, System.EventArgs e) => TimeSpentPicker.IsVisible = false;
    }
}
