using Android.Content;
using Xamarin.Forms.Platform.Android;

namespace Velvivio.Droid.Renderers
{
    /// <summary>
    /// Renders a flat button in Android
    /// </summary>
    /// <seealso cref="Xamarin.Forms.Platform.Android.ButtonRenderer" />
    public class FlatButtonRenderer : ButtonRenderer
    {
        /// <summary>
        /// Adds nothing to ButtonRenderer and gives the flat button its own renderer type.
        /// </summary>
        public FlatButtonRenderer(Context context) : base(context)
        {
        }
    }
}
