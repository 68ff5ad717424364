// Stand-in for Syncfusion SfBorder (Syncfusion.XForms.Border): a plain Xamarin.Forms Frame with no padding or shadow.
using Xamarin.Forms;

namespace Syncfusion.XForms.Border
{
    public class SfBorder : Frame
    {
        public SfBorder()
        {
            Padding = 0;
            HasShadow = false;
        }
    }
}
