/*
 * A search bar renderer that makes the platform search plate's background transparent once the
 * native control exists.
 */
using Android.Content;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;

namespace Velvivio.Droid.Renderers
{
    public class CountrySearchBarRenderer : SearchBarRenderer
    {
        public CountrySearchBarRenderer(Context context) : base(context)
        { }

        protected override void OnElementChanged(ElementChangedEventArgs<SearchBar> e)
        {
            base.OnElementChanged(e);

            if (Control == null)
                return;

            try
            {
                // The plate is looked up by its framework resource name. If no view is found, the
                // null-conditional call skips the recolor, and the empty catch swallows any
                // exception from the lookup.
                int resId = Resources.GetIdentifier("android:id/search_plate", null, null);
                var searchPlate = Control.FindViewById(resId);
                searchPlate?.SetBackgroundColor(Xamarin.Forms.Color.Transparent.ToAndroid());
            }
            catch
            {

            }
        }
    }
}
