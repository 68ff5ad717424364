/*
 * Code-behind for a XAML view whose constructor only calls InitializeComponent.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Velvivio.View.Controls
{
    public partial class InterventionThumbnailView : ContentView
    {
        public InterventionThumbnailView()
        {
            InitializeComponent();
        }
    }
}
