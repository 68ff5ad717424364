/*
 * Resource dictionary; InitializeComponent fills it from the entries in its XAML markup.
 */
using Xamarin.Forms.Xaml;

namespace Velvivio.View.Style
{
    public partial class AddItemStyle : Xamarin.Forms.ResourceDictionary
    {
        public AddItemStyle()
        {
            InitializeComponent();
        }
    }
}
