/*
 * Resource dictionary whose entries come from its XAML file, loaded by InitializeComponent.
 */
using Xamarin.Forms.Xaml;

namespace Velvivio.View.Style
{
    public partial class LoaderStyle : Xamarin.Forms.ResourceDictionary
    {
        public LoaderStyle()
        {
            InitializeComponent();
        }
    }
}
