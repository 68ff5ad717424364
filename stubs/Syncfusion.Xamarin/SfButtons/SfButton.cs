// Stand-in for Syncfusion SfButton (as named by the rich text editor's toolbar): a plain Xamarin.Forms Button.
using Xamarin.Forms;

namespace Syncfusion.SfButtons.XForms
{
    public class SfButton : Button
    {
    }
}
