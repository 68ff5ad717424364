/*
 * Applies ExtendedPicker's horizontal text alignment to the native Android picker as view gravity,
 * once when a new element is attached and again whenever that bindable property changes. The
 * element is cached in a field that both handlers read and Dispose clears.
 */
using System.ComponentModel;
using Android.Content;
using Android.Widget;
using Velvivio.Droid.Extensions;
using Velvivio.View.Controls;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;

[assembly: Xamarin.Forms.ExportRenderer(typeof(ExtendedPicker), typeof(Velvivio.Droid.Renderers.ExtendedPickerRenderer))]

namespace Velvivio.Droid.Renderers
{
    public class ExtendedPickerRenderer : global::Xamarin.Forms.Platform.Android.AppCompat.PickerRenderer
    {
        private ExtendedPicker _extendedPicker;

        public ExtendedPickerRenderer(Context context): base(context) { }

        protected override void OnElementChanged(ElementChangedEventArgs<Picker> e)
        {
            base.OnElementChanged(e);

            // Null when the element is a plain Picker or was removed, which turns both handlers
            // into no-ops.
            _extendedPicker = e.NewElement as ExtendedPicker;

            if (_extendedPicker == null || Control == null)
                return;

            SetHorizontalTextAlignment();
        }

        protected override void OnElementPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            base.OnElementPropertyChanged(sender, e);

            if (_extendedPicker == null || Control == null)
                return;

            // Other property changes are left to the base renderer.
            if (e.PropertyName == ExtendedPicker.HorizontalTextAlignmentProperty.PropertyName)
            {
                SetHorizontalTextAlignment();
            }
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                _extendedPicker = null;
            }

            base.Dispose(disposing);
        }

        private void SetHorizontalTextAlignment()
        {
            // The extension method converts the alignment to a gravity value for Control; callers
            // check that both the element and Control are non-null.
            Control.Gravity =  _extendedPicker.HorizontalTextAlignment.ToHorizontalGravity();
        }
    }
}
