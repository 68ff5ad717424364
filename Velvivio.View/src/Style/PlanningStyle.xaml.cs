/*
 * Resource dictionary that loads its XAML-declared resources once, during construction, via
 * InitializeComponent.
 */
using Xamarin.Forms.Xaml;

namespace Velvivio.View.Style
{
    public partial class PlanningStyle : Xamarin.Forms.ResourceDictionary
    {
        public PlanningStyle()
        {
            InitializeComponent();
        }
    }
}
