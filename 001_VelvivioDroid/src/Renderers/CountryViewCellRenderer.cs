using Android.Content;
using Android.Views;
using System.ComponentModel;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;

namespace Velvivio.Droid.Renderers
{
    public class CountryViewCellRenderer : ViewCellRenderer
    {
        private Android.Views.View _cell;

        protected override Android.Views.View GetCellCore(Cell item, Android.Views.View convertView, ViewGroup parent, Context context)
        {
            // Only the most recently created or recycled view is kept, so a property change may
            // repaint a different row than the one whose cell raised it.
            _cell = base.GetCellCore(item, convertView, parent, context);
            return _cell;
        }

        protected override void OnCellPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            base.OnCellPropertyChanged(sender, e);

            if (e.PropertyName == "IsSelected")
            {
                try
                {
                    if (_cell != null)
                    {
                        // Every selection change resets the background to white, covering the
                        // default selection highlight.
                        _cell.SetBackgroundColor(Xamarin.Forms.Color.White.ToAndroid());
                    }
                }
                catch
                {

                }
            }
        }
    }
}
