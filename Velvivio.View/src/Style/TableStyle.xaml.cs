/*
 * Resource dictionary filled from its paired XAML markup when it is constructed.
 */
using Xamarin.Forms.Xaml;

namespace Velvivio.View.Style
{
    public partial class TableStyle : Xamarin.Forms.ResourceDictionary
    {
        public TableStyle()
        {
            InitializeComponent();
        }
    }
}
