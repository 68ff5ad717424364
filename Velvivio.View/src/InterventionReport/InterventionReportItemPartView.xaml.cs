/*
 * Code-behind that only loads the part item's XAML layout.
 */
using Xamarin.Forms;

namespace Velvivio.View.InterventionReport
{
    public partial class InterventionReportItemPartView
    {
        public InterventionReportItemPartView()
        {
            InitializeComponent();
        }
    }
}
