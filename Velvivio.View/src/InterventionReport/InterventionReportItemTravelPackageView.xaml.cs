/*
 * Code-behind that only loads the travel package item's XAML layout.
 */
using Xamarin.Forms;

namespace Velvivio.View.InterventionReport
{
    public partial class InterventionReportItemTravelPackageView
    {
        public InterventionReportItemTravelPackageView()
        {
            InitializeComponent();
        }
    }
}
