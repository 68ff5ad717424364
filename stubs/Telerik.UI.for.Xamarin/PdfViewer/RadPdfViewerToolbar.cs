// Stand-in for Telerik UI for Xamarin RadPdfViewerToolbar: a plain horizontal StackLayout of the toolbar's items.
using Xamarin.Forms;

namespace Telerik.XamarinForms.PdfViewer
{
    public class RadPdfViewerToolbar : StackLayout
    {
        public RadPdfViewerToolbar()
        {
            Orientation = StackOrientation.Horizontal;
        }
    }
}
