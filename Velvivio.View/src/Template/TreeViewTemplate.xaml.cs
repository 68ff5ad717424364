/*
 * Resource dictionary whose XAML-declared entries are loaded by InitializeComponent when an
 * instance is created.
 */
using Xamarin.Forms.Xaml;

namespace Velvivio.View.Template
{
    public partial class TreeViewTemplate : Xamarin.Forms.ResourceDictionary
    {
        public TreeViewTemplate()
        {
            InitializeComponent();
        }
    }
}
