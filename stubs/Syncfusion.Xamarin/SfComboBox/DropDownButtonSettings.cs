// Stand-in for Syncfusion SfComboBox's drop-down button settings: the button's background colour.
using Xamarin.Forms;

namespace Syncfusion.SfComboBox.XForms
{
    public class DropDownButtonSettings : BindableObject
    {
        public static readonly BindableProperty BackgroundColorProperty =
            BindableProperty.Create(nameof(BackgroundColor), typeof(Color), typeof(DropDownButtonSettings), Color.Default);

        public Color BackgroundColor
        {
            get => (Color)GetValue(BackgroundColorProperty);
            set => SetValue(BackgroundColorProperty, value);
        }
    }
}
