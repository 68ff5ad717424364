/*
 * Shows ExtendedLabel text with or without an underline on Android by setting or clearing the
 * underline paint flag on the native TextView each time a new element arrives.
 */
using Android.Content;
using Android.Graphics;
using Android.Widget;
using Velvivio.View.Controls;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;

[assembly: Xamarin.Forms.ExportRenderer(typeof(ExtendedLabel), typeof(Velvivio.Droid.Renderers.ExtendedLabelRenderer))]

namespace Velvivio.Droid.Renderers
{
    public class ExtendedLabelRenderer : LabelRenderer
    {
        public ExtendedLabelRenderer(Context context) : base(context)
        {
        }

        protected override void OnElementChanged(ElementChangedEventArgs<Label> e)
        {
            base.OnElementChanged(e);

            // The cast throws unless Element is an ExtendedLabel.
            UpdateUi((ExtendedLabel)Element, Control);
        }

        private static void UpdateUi(ExtendedLabel view, TextView control)
        {
            // IsUnderline is read only here, on element change; |= and &= ~ change just the
            // underline bit and keep the other paint flags.
            if (view.IsUnderline)
            {
                control.PaintFlags |= PaintFlags.UnderlineText;
            }
            else
            {
                control.PaintFlags &= ~PaintFlags.UnderlineText;
            }
        }
    }
}
