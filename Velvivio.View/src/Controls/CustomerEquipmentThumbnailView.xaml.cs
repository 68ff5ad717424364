/*
 * Code-behind for a XAML view; its constructor only loads the markup.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Velvivio.View.Controls
{
    public partial class CustomerEquipmentThumbnailView : ContentView
    {
        public CustomerEquipmentThumbnailView()
        {
            InitializeComponent();
        }
    }
}
