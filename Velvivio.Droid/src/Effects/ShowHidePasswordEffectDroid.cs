/*
 * Adds a show/hide password toggle to an Android text field. On attach it loads two grey-tinted
 * eye icons from the current activity and a transparent placeholder. It then puts the eye icon at
 * the field's end and installs a touch listener that holds the same three drawables. Each tap on
 * the icon strip switches the field between masked and plain text and swaps the icon to match.
 */
using Android.App;
using Android.Graphics;
using Android.Graphics.Drawables;
using Android.Text.Method;
using Android.Views;
using Android.Widget;
using System;
using Xamarin.Essentials;
using Xamarin.Forms.Platform.Android;

[assembly: Xamarin.Forms.ExportEffect(typeof(Velvivio.Droid.Effects.ShowHidePasswordEffectDroid), "ShowHidePasswordEffect")]

namespace Velvivio.Droid.Effects
{
    public class ShowHidePasswordEffectDroid : PlatformEffect
    {
        Drawable _eyeDrawable;
        Drawable _eyeSlashDrawable;
        Drawable _empty;

        protected override void OnAttached()
        {
            Initialize();

            ConfigureControl();
        }

        protected override void OnDetached()
        {
            // nothing to do here
        }

        private void Initialize()
        {
            // SrcAtop tints every opaque pixel of both icons the same grey and keeps their
            // transparent areas.
            var colorFilter = new PorterDuffColorFilter(Android.Graphics.Color.ParseColor("#676A6C"), PorterDuff.Mode.SrcAtop);
            // The icons are loaded through Xamarin.Essentials' current activity, so an activity
            // must be available when the effect attaches.
            _eyeDrawable = ((Activity)Xamarin.Essentials.Platform.CurrentActivity).GetDrawable(Resource.Drawable.eye);
            _eyeDrawable.SetColorFilter(colorFilter);

            _eyeSlashDrawable = ((Activity)Xamarin.Essentials.Platform.CurrentActivity).GetDrawable(Resource.Drawable.eye_slash);
            _eyeSlashDrawable.SetColorFilter(colorFilter);

            // The transparent drawable fills the start, top and bottom slots in every
            // SetCompoundDrawables call of this file.
            _empty = new ColorDrawable(Android.Graphics.Color.Transparent);
        }

        private void ConfigureControl()
        {
            EditText control = (EditText)Control;

            control.SetCompoundDrawablesRelativeWithIntrinsicBounds(_empty, _empty, _eyeDrawable, _empty);

            // The listener receives the same tinted drawable instances, so each swap reuses them
            // instead of loading new ones.
            control.SetOnTouchListener(new OnDrawableTouchListener(_eyeDrawable, _eyeSlashDrawable, _empty));
        }
    }

    /// <summary>
    /// This touch handler chooses between masked and plain text by checking whether the EditText
    /// currently has a transformation method.
    /// </summary>
    public class OnDrawableTouchListener : Java.Lang.Object, Android.Views.View.IOnTouchListener
    {
        private readonly Drawable _eyeDrawable;
        private readonly Drawable _eyeSlashDrawable;
        private readonly Drawable _empty;

        public OnDrawableTouchListener(Drawable eye, Drawable eyeSlash, Drawable empty)
        {
            _eyeDrawable = eye;
            _eyeSlashDrawable = eyeSlash;
            _empty = empty;
        }

        public bool OnTouch(Android.Views.View v, MotionEvent e)
        {
            // Views that are not an EditText, and every action except finger-up, return false so
            // normal touch handling continues.
            if (!(v is EditText editText) ||
                e.Action != MotionEventActions.Up)
            {
                return false;
            }

            // The hit test takes the right-hand strip holding the icon and its padding, in the
            // view's own coordinates, so it does not depend on where the parent sits on screen.
            if (editText.Width - editText.TotalPaddingRight <= e.GetX() &&
                e.GetX() <= editText.Width)
            {
                // The strip runs from Width minus TotalPaddingRight up to Width. For a 600-pixel
                // field with 64 pixels of right padding including the icon, x from 536 to 600 is
                // accepted. A null transformation means the text is visible, so this tap masks it
                // again and shows the plain eye.
                if (editText.TransformationMethod == null)
                {
                    editText.TransformationMethod = PasswordTransformationMethod.Instance;
                    editText.SetCompoundDrawablesRelativeWithIntrinsicBounds(_empty, _empty, _eyeDrawable, _empty);
                }
                else
                {
                    // Clearing the transformation shows the raw text, and the slashed eye marks
                    // that state.
                    editText.TransformationMethod = null;
                    editText.SetCompoundDrawablesRelativeWithIntrinsicBounds(_empty, _empty, _eyeSlashDrawable, _empty);
                }
                return true;
            }

            return false;
        }
    }
}
