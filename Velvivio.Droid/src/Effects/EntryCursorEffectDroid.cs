/*
 * Moves the cursor to the end of an Android text field's existing text whenever the field gains
 * focus. The focus handler is subscribed on attach and removed on detach. Controls that are not an
 * EditText are ignored.
 */
using Android.Content;
using Android.Views;
using Android.Widget;
using Xamarin.Forms.Platform.Android;

[assembly: Xamarin.Forms.ExportEffect(typeof(Velvivio.Droid.Effects.EntryCursorEffectDroid), "EntryCursorEffect")]

namespace Velvivio.Droid.Effects
{
    public class EntryCursorEffectDroid : PlatformEffect
    {
        protected override void OnAttached()
        {
            if (!(Control is EditText editText))
                return;

            editText.FocusChange += FocusChange;
        }

        protected override void OnDetached()
        {
            if (!(Control is EditText editText))
                return;

            editText.FocusChange -= FocusChange;
        }

        private void FocusChange(object sender, Android.Views.View.FocusChangeEventArgs e)
        {
            if (!(Control is EditText editText))
                return;

            if (e.HasFocus)
            {
                // Null or empty text is skipped. Otherwise the caret is placed at Length, for
                // example at index 5 after 5 characters.
                if (!string.IsNullOrEmpty(editText.Text))
                {
                    editText.SetSelection(editText.Text.Length);
                }
            }
        }
    }
}
