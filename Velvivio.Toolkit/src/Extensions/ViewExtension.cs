/*
 * Converts a Xamarin.Forms rectangle of doubles to a System.Drawing one by int casts. The casts
 * truncate toward zero, so X 10.9 becomes 10 and -2.5 becomes -2.
 */
using System.Drawing;
using Xamarin.Forms;

namespace Velvivio.Toolkit.Extensions
{
    public static class ViewExtension
    {
        public static System.Drawing.Rectangle ToSystemRectangle(this Xamarin.Forms.Rectangle rect)
        {
            return new System.Drawing.Rectangle((int)rect.X, (int)rect.Y, (int)rect.Width, (int)rect.Height);
        }
    }
}
