// Stand-in for FormsPlugin.Iconize's IconImage: a Xamarin.Forms Image carrying the icon key and colour.
using Xamarin.Forms;

namespace FormsPlugin.Iconize
{
    public class IconImage : Image
    {
        public static readonly BindableProperty IconProperty =
            BindableProperty.Create(nameof(Icon), typeof(string), typeof(IconImage), default(string));

        public static readonly BindableProperty IconColorProperty =
            BindableProperty.Create(nameof(IconColor), typeof(Color), typeof(IconImage), Color.Default);

        /// <summary>
        /// The key is only stored here; no renderer turns it into a glyph, unlike the plugin, whose
        /// platform renderers draw the icon.
        /// </summary>
        public string Icon
        {
            get => (string)GetValue(IconProperty);
            set => SetValue(IconProperty, value);
        }

        public Color IconColor
        {
            get => (Color)GetValue(IconColorProperty);
            set => SetValue(IconColorProperty, value);
        }
    }
}
