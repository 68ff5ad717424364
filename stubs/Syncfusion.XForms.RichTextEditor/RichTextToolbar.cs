// Stand-in for the Syncfusion rich text editor's toolbar: a horizontal Xamarin.Forms StackLayout of items split by separator labels.
using System.Collections.Generic;
using Xamarin.Forms;

namespace Syncfusion.XForms.RichTextEditor
{
    internal class RichTextToolbar : StackLayout
    {
        internal RichTextToolbar()
        {
            Orientation = StackOrientation.Horizontal;
        }

        internal IList<SfToolbarItem> ToolbarItems { get; } = new List<SfToolbarItem>();

        internal void AddItem(SfToolbarItem item)
        {
            ToolbarItems.Add(item);
            Children.Add(item);
        }

        internal void AddSeparator()
        {
            Children.Add(new Label { WidthRequest = 1, BackgroundColor = Color.LightGray });
        }
    }
}
