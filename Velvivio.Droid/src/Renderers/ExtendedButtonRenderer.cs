/*
 * A button renderer that lets an ExtendedButton place its text using vertical and horizontal
 * content alignment. Alignment is applied when a new element is attached, and again whenever
 * either alignment property changes. Each time, the two converted gravity flags are combined on
 * the native button. Buttons that are not an ExtendedButton keep the default behaviour.
 */
using Android.Content;
using Android.Text;
using Android.Widget;
using Velvivio.Droid.Extensions;
using Velvivio.View.Controls;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;
using Xamarin.Forms.Platform.Android.AppCompat;

[assembly: Xamarin.Forms.ExportRenderer(typeof(ExtendedButton), typeof(Velvivio.Droid.Renderers.ExtendedButtonRenderer))]

namespace Velvivio.Droid.Renderers
{
    public class ExtendedButtonRenderer : Xamarin.Forms.Platform.Android.AppCompat.ButtonRenderer
    {
        private ExtendedButton _extendedButton;

        public ExtendedButtonRenderer(Context context) : base(context)
        { }

        protected override void OnElementChanged(ElementChangedEventArgs<Xamarin.Forms.Button> e)
        {
            base.OnElementChanged(e);

            // A plain Button gives null here, which turns off alignment handling in both
            // callbacks.
            _extendedButton = e.NewElement as ExtendedButton;

            if (_extendedButton is null || Control is null)
                return;

            UpdateAlignment();
        }

        protected override void OnElementPropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            base.OnElementPropertyChanged(sender, e);

            if (_extendedButton is null || Control is null)
                return;

            switch (e.PropertyName)
            {
                // nameof yields only the property name, so these cases match the PropertyName
                // string the element raises.
                case nameof(_extendedButton.VerticalContentAlignment):
                    UpdateAlignment();
                    break;
                case nameof(_extendedButton.HorizontalContentAlignment):
                    UpdateAlignment();
                    break;
                default:
                    break;
            }
        }

        private void UpdateAlignment()
        {
            // Bitwise OR merges one flag from each axis, so Center and Start give CenterVertical |
            // Left.
            Control.Gravity = _extendedButton.VerticalContentAlignment.ToVerticalGravity() |
                              _extendedButton.HorizontalContentAlignment.ToHorizontalGravity();
        }
    }
}
