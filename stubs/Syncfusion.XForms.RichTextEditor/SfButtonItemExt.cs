// Stand-in for the Syncfusion rich text editor's toolbar button item: a button inside a border.
using Syncfusion.SfButtons.XForms;
using Syncfusion.XForms.Border;

namespace Syncfusion.XForms.RichTextEditor
{
    internal class SfButtonItemExt : SfToolbarItem
    {
        internal SfButtonItemExt(string text)
        {
            Button = new SfButton { Text = text };
            Border = new SfBorder { Content = Button };
            Content = Border;
        }

        internal SfBorder Border { get; }
    }
}
