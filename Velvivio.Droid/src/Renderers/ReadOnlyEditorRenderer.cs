/*
 * An editor renderer that makes the native text field non-focusable once it exists, so the editor
 * shows its text but cannot take focus for typing.
 */
using Android.Content;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;

namespace Velvivio.Droid.Renderers
{
    public class ReadOnlyEditorRenderer : EditorRenderer
    {
        public ReadOnlyEditorRenderer(Context context) : base(context)
        { }

        protected override void OnElementChanged(ElementChangedEventArgs<Editor> e)
        {
            base.OnElementChanged(e);

            if (Control != null)
            {
                Control.Focusable = false;
            }
        }
    }
}
