/*
 * Copies an IconImage into a new instance carrying its icon, colours, requested size, margin and
 * background. Any other property is left at its default in the copy.
 */
using FormsPlugin.Iconize;

namespace Velvivio.Toolkit.Extensions
{
    public static class IconImageExtension
    {
        public static IconImage Clone(this IconImage image) => new IconImage
        {
            Icon = image.Icon,
            IconColor = image.IconColor,
            WidthRequest = image.WidthRequest,
            HeightRequest = image.HeightRequest,
            Margin = image.Margin,
            BackgroundColor = image.BackgroundColor
        };
    }
}
