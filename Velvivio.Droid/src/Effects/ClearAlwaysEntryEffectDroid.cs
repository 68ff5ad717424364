/*
 * Adds a clear button to an Android text field. An end-side icon is placed on the EditText, and a
 * touch listener empties the text when a finger lifts over that icon. Detaching removes the
 * listener and every compound drawable. Controls that are not an EditText are left alone.
 */
using Android.Views;
using Android.Widget;
using System;
using Xamarin.Forms.Platform.Android;

[assembly: Xamarin.Forms.ExportEffect(typeof(Velvivio.Droid.Effects.ClearAlwaysEntryEffectDroid), "ClearAlwaysEntryEffect")]

namespace Velvivio.Droid.Effects
{
    public class ClearAlwaysEntryEffectDroid : PlatformEffect
    {
        protected override void OnAttached()
        {
            ConfigureControl();
        }

        protected override void OnDetached()
        {
            if (!(Control is EditText editText))
                return;

            editText.SetOnTouchListener(null);
            // All four ids are 0, which clears every compound drawable, not only the end icon set
            // on attach.
            editText.SetCompoundDrawablesRelativeWithIntrinsicBounds(0, 0, 0, 0);
        }

        private void ConfigureControl()
        {
            if (!(Control is EditText editText))
                return;

            // Only the end drawable is set.
            editText.SetCompoundDrawablesRelativeWithIntrinsicBounds(0, 0, Resource.Drawable.ic_clear, 0);
            // SetOnTouchListener replaces any touch listener the field already had.
            editText.SetOnTouchListener(new OnDrawableTouchListener());
        }

        private class OnDrawableTouchListener : Java.Lang.Object, Android.Views.View.IOnTouchListener
        {
            public bool OnTouch(Android.Views.View v, MotionEvent e)
            {
                EditText editText = v as EditText;

                // Only the finger-up event is handled. Returning false for other events lets the
                // EditText keep its normal touch handling.
                if (editText == null || e.Action != MotionEventActions.Up)
                    return false;

                // GetX() and Width are both relative to the EditText itself, so the hit test
                // matches wherever the parent is placed on screen.
                if (e.GetX() >= editText.Width - editText.GetCompoundDrawables()[2].Bounds.Width())
                {
                    // This runs when the lift lands at or beyond Width minus the width of drawable
                    // index 2, the right-hand slot. With a 600-pixel field and a 48-pixel icon,
                    // any x from 552 clears the text.
                    editText.Text = string.Empty;

                    // Returning true consumes the event, so the EditText does not process this
                    // lift itself.
                    return true;
                }

                return false;
            }
        }
    }
}
