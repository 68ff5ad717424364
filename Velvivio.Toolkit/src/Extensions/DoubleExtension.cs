using System.Globalization;

namespace Velvivio.Toolkit.Extensions
{
    public static class DoubleExtension
    {
        /// <summary>
        /// Always with a dot as decimal separator, e.g. "2.3522" in any culture, as URLs expect.
        /// </summary>
        public static string ToStringInvariant(this double value) => value.ToString(CultureInfo.InvariantCulture);
    }
}
