using Xamarin.Forms;

namespace Velvivio.Toolkit.Extensions
{
    public static class ColorExtension
    {
        /// <summary>
        /// Black on light colours and white on dark ones, by perceived brightness (ITU-R BT.601
        /// weights), so text stays readable on the given background.
        /// </summary>
        public static Color GetTextColor(this Color background)
        {
            var brightness = 0.299 * background.R + 0.587 * background.G + 0.114 * background.B;

            return brightness > 0.6 ? Color.Black : Color.White;
        }

        /// <summary>
        /// Same colour with the given opacity, from 0 (transparent) to 1.
        /// </summary>
        public static Color SetAlpha(this Color color, double alpha) => new Color(color.R, color.G, color.B, alpha);

        /// <summary>
        /// The opaque colour seen when this colour is drawn over the background.
        /// </summary>
        public static Color Combine(this Color color, Color background)
        {
            var alpha = color.A;

            return new Color(
                color.R * alpha + background.R * (1 - alpha),
                color.G * alpha + background.G * (1 - alpha),
                color.B * alpha + background.B * (1 - alpha));
        }
    }
}
