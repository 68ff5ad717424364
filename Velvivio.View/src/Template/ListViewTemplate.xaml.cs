/*
 * Resource dictionary of XAML-declared entries, loaded into the instance by InitializeComponent at
 * construction.
 */
using Xamarin.Forms.Xaml;

namespace Velvivio.View.Template
{
    public partial class ListViewTemplate : Xamarin.Forms.ResourceDictionary
    {
        public ListViewTemplate()
        {
            InitializeComponent();
        }
    }
}
