/*
 * Applies fixed pixel padding to the native EditText when the effect attaches, choosing the values
 * by the current activity's screen density. Detaching does nothing, so the padding stays on the
 * control.
 */
using Android.App;
using Android.Content.Res;
using Android.Graphics;
using Android.Util;
using Android.Widget;
using Xamarin.Essentials;
using Xamarin.Forms.Platform.Android;

[assembly: Xamarin.Forms.ExportEffect(typeof(Velvivio.Droid.Effects.EditTextPaddingEffectDroid), "EditTextPaddingEffect")]

namespace Velvivio.Droid.Effects
{
    public class EditTextPaddingEffectDroid : PlatformEffect
    {
        protected override void OnAttached()
        {
            ConfigureControl();
        }

        protected override void OnDetached()
        {
        }

        private void ConfigureControl()
        {
            // The density is read from the current activity's resources, and the cast throws if
            // CurrentActivity is not an Activity.
            DisplayMetrics displayMetrics = ((Activity)Xamarin.Essentials.Platform.CurrentActivity).Resources.DisplayMetrics;

            // The direct cast throws if the native control is not an EditText.
            EditText control = (EditText)Control;
            // 320 dpi is the xhdpi bucket; every other density gets the larger left and bottom
            // padding. Values are raw pixels, not dp.
            if ((int)displayMetrics.DensityDpi == 320)
            {
                control.SetPadding(40, 30, 20, 30);
            }
            else
            {
                control.SetPadding(60, 30, 20, 50);
            }
        }
    }
}
