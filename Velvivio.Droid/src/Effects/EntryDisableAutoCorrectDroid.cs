/*
 * Turns off keyboard suggestions on an Android text field while the effect is attached, and
 * restores the field's earlier input type on detach.
 */
using Android.Text;
using Android.Widget;
using Xamarin.Forms.Platform.Android;

[assembly: Xamarin.Forms.ExportEffect(typeof(Velvivio.Droid.Effects.EntryDisableAutoCorrectDroid), "EntryDisableAutoCorrect")]

namespace Velvivio.Droid.Effects
{
    public class EntryDisableAutoCorrectDroid : PlatformEffect
    {
        InputTypes _old = 0;

        protected override void OnAttached()
        {
            if (!(Control is EditText editText))
                return;

            // The prior input type is saved so detach can restore it exactly, including any flags
            // that were set before attach.
            _old = editText.InputType;
            editText.InputType |= InputTypes.TextFlagNoSuggestions;
        }

        protected override void OnDetached()
        {
            if (!(Control is EditText editText))
                return;

            editText.InputType = _old;
        }
    }
}
