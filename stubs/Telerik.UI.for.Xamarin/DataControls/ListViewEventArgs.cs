// Stand-in for Telerik UI for Xamarin list view event arguments.
using System;

namespace Telerik.XamarinForms.DataControls.ListView
{
    public class ItemTapEventArgs : EventArgs
    {
        public ItemTapEventArgs(object item)
        {
            Item = item;
        }

        public object Item { get; }
    }

    public class PullToRefreshRequestedEventArgs : EventArgs
    {
    }
}
