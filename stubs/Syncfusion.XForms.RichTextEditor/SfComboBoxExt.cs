// Stand-in for the Syncfusion rich text editor's toolbar combo box item: a combo box with a button that opens its list.
using System.Collections.Generic;
using Syncfusion.SfButtons.XForms;
using Xamarin.Forms;

namespace Syncfusion.XForms.RichTextEditor
{
    internal class SfComboBoxExt : SfToolbarItem
    {
        internal SfComboBoxExt(string title, IList<string> items)
        {
            ComboBox = new global::Syncfusion.XForms.ComboBox.SfComboBox { Title = title, ItemsSource = (System.Collections.IList)items };
            Button = new SfButton { Text = "▾" };
            Button.Clicked += (sender, e) => ComboBox.Focus();
            Content = new StackLayout { Orientation = StackOrientation.Horizontal, Spacing = 0, Children = { ComboBox, Button } };
        }

        internal global::Syncfusion.XForms.ComboBox.SfComboBox ComboBox { get; }
    }
}
