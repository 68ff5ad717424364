/*
 * Adds two text alignment settings to a button. Each is kept in a BindableProperty, so XAML
 * bindings and styles can set it. Both default to centred, so a plain ExtendedButton lays out like
 * a normal Button.
 */
using Xamarin.Forms;

namespace Velvivio.View.Controls
{
    /// <summary>
    /// A button whose text can be aligned inside it; the platform renderer places the text.
    /// </summary>
    public class ExtendedButton : Button
    {
        /// <summary>
        /// Registered under the wrapper's name, so bindings and styles on VerticalContentAlignment
        /// reach this store. A button that never sets it reads Center.
        /// </summary>
        public static readonly BindableProperty VerticalContentAlignmentProperty =
            BindableProperty.Create(nameof(VerticalContentAlignment), typeof(TextAlignment), typeof(ExtendedButton), TextAlignment.Center);

        public static readonly BindableProperty HorizontalContentAlignmentProperty =
            BindableProperty.Create(nameof(HorizontalContentAlignment), typeof(TextAlignment), typeof(ExtendedButton), TextAlignment.Center);

        /// <summary>
        /// The wrappers only read and write the bindable store. Bindings call SetValue directly, so
        /// logic added to these setters would be skipped.
        /// </summary>
        public TextAlignment VerticalContentAlignment
        {
            get => (TextAlignment)GetValue(VerticalContentAlignmentProperty);
            set => SetValue(VerticalContentAlignmentProperty, value);
        }

        public TextAlignment HorizontalContentAlignment
        {
            get => (TextAlignment)GetValue(HorizontalContentAlignmentProperty);
            set => SetValue(HorizontalContentAlignmentProperty, value);
        }
    }
}
