// Stand-in for the Syncfusion rich text editor's toolbar item: a plain Xamarin.Forms ContentView holding the item's button.
using Xamarin.Forms;

namespace Syncfusion.XForms.RichTextEditor
{
    internal abstract class SfToolbarItem : ContentView
    {
        internal Button Button { get; set; }
    }
}
