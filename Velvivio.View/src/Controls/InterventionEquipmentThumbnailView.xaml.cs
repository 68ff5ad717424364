/*
 * Code-behind for a XAML view; its constructor does nothing but load the markup.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Velvivio.View.Controls
{
    public partial class InterventionEquipmentThumbnailView : ContentView
    {
        public InterventionEquipmentThumbnailView()
        {
            InitializeComponent();
        }
    }
}
