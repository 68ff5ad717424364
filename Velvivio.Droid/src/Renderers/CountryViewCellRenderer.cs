/*
 * A list cell renderer that paints a row white when its cell raises an IsSelected change.
 * GetCellCore records each cell's native view in a weak table, and the property-changed handler
 * looks up the view by the sending cell.
 */
using Android.Content;
using Android.Views;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;

namespace Velvivio.Droid.Renderers
{
    public class CountryViewCellRenderer : ViewCellRenderer
    {
        /// <summary>
        /// Weak keys mean the table does not keep cells alive once nothing else references them.
        /// </summary>
        private readonly ConditionalWeakTable<Cell, Android.Views.View> _cellViews = new ConditionalWeakTable<Cell, Android.Views.View>();

        protected override Android.Views.View GetCellCore(Cell item, Android.Views.View convertView, ViewGroup parent, Context context)
        {
            // Each cell is mapped to its own view, so a property change repaints the row
            // whose cell raised it.
            var cell = base.GetCellCore(item, convertView, parent, context);
            // ConditionalWeakTable.Add throws on an existing key, so any earlier entry for this
            // cell is removed first.
            _cellViews.Remove(item);
            _cellViews.Add(item, cell);
            return cell;
        }

        protected override void OnCellPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            base.OnCellPropertyChanged(sender, e);

            if (e.PropertyName == "IsSelected")
            {
                try
                {
                    Android.Views.View cellView = null;
                    if (sender is Cell changedCell)
                        _cellViews.TryGetValue(changedCell, out cellView);
                    if (cellView != null)
                    {
                        // The row turns white whatever the new IsSelected value is, and cells with
                        // no recorded view are skipped.
                        cellView.SetBackgroundColor(Xamarin.Forms.Color.White.ToAndroid());
                    }
                }
                catch
                {

                }
            }
        }
    }
}
