// Stand-in for Syncfusion SfComboBox (Syncfusion.XForms.ComboBox): a plain Xamarin.Forms Picker with the drop-down colours the rich text editor's toolbar sets.
using Syncfusion.SfComboBox.XForms;
using Xamarin.Forms;

namespace Syncfusion.XForms.ComboBox
{
    public class SfComboBox : Picker
    {
        /// <summary>
        /// These drop-down colours and button settings are only stored and the Picker never reads
        /// them, unlike Syncfusion SfComboBox, which paints its drop-down list and button with
        /// them.
        /// </summary>
        public static readonly BindableProperty DropDownBackgroundColorProperty =
            BindableProperty.Create(nameof(DropDownBackgroundColor), typeof(Color), typeof(SfComboBox), Color.Default);

        public static readonly BindableProperty DropDownTextColorProperty =
            BindableProperty.Create(nameof(DropDownTextColor), typeof(Color), typeof(SfComboBox), Color.Default);

        public static readonly BindableProperty DropDownButtonSettingsProperty =
            BindableProperty.Create(nameof(DropDownButtonSettings), typeof(DropDownButtonSettings), typeof(SfComboBox), null,
                defaultValueCreator: bindable => new DropDownButtonSettings());

        public Color DropDownBackgroundColor
        {
            get => (Color)GetValue(DropDownBackgroundColorProperty);
            set => SetValue(DropDownBackgroundColorProperty, value);
        }

        public Color DropDownTextColor
        {
            get => (Color)GetValue(DropDownTextColorProperty);
            set => SetValue(DropDownTextColorProperty, value);
        }

        public DropDownButtonSettings DropDownButtonSettings
        {
            get => (DropDownButtonSettings)GetValue(DropDownButtonSettingsProperty);
            set => SetValue(DropDownButtonSettingsProperty, value);
        }
    }
}
