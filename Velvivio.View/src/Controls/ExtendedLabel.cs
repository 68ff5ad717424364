using Xamarin.Forms;

namespace Velvivio.View.Controls
{
    /// <summary>
    /// A label that can be underlined; the platform renderer draws the underline.
    /// </summary>
    public class ExtendedLabel : Label
    {
        public static readonly BindableProperty IsUnderlineProperty =
            BindableProperty.Create(nameof(IsUnderline), typeof(bool), typeof(ExtendedLabel), false);

        public bool IsUnderline
        {
            get => (bool)GetValue(IsUnderlineProperty);
            set => SetValue(IsUnderlineProperty, value);
        }
    }
}
