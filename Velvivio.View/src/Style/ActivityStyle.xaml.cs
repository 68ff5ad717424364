/*
 * Resource dictionary whose constructor loads the entries declared in its paired XAML file.
 */
using Xamarin.Forms.Xaml;

namespace Velvivio.View.Style
{
    public partial class ActivityStyle : Xamarin.Forms.ResourceDictionary
    {
        public ActivityStyle()
        {
            InitializeComponent();
        }
    }
}
