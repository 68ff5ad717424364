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
    }
}
