using Android.Content;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;

namespace Velvivio.Droid.Renderers
{
    using Android.Text;
    using Android.Text.Method;
    using Android.Widget;
    using System.Globalization;

    public class ExtendedEntryRenderer : EntryRenderer
    {
        public ExtendedEntryRenderer(Context context) : base(context) { }

        protected override void OnElementChanged(ElementChangedEventArgs<Entry> e)
        {
            base.OnElementChanged(e);

            // Configures the native control only on first attach, not when the element is swapped.
            if (e.OldElement != null || Element == null)
            {
                return;
            }

            // Accepts digits plus the current culture's decimal separator, so comma cultures can
            // type decimals. The listener is set after the input type, which would replace it.
            Control.InputType = InputTypes.ClassNumber | InputTypes.NumberFlagDecimal;
            Control.KeyListener = DigitsKeyListener.GetInstance($"1234567890{CultureInfo.CurrentCulture.NumberFormat.NumberDecimalSeparator}");
        }
    }
}
