/*
 * Resource dictionary populated from its XAML markup when the constructor calls
 * InitializeComponent.
 */
using Xamarin.Forms.Xaml;

namespace Velvivio.View.Style
{
    public partial class GlobalStyle : Xamarin.Forms.ResourceDictionary
    {
        public GlobalStyle()
        {
            InitializeComponent();
        }
    }
}
