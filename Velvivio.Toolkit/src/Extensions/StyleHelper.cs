using Xamarin.Forms;

namespace Velvivio.Toolkit.Extensions
{
    /// <summary>
    /// Colours of the navigation bar: white text on the app's blue. It sits with the extensions
    /// because the page locator, its user, imports them.
    /// </summary>
    public static class StyleHelper
    {
        public static Color BarNavigationColor => Color.FromHex("1C84C6");

        public static Color BarTextColor => Color.White;
    }
}
