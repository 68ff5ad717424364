// Stand-in for Telerik UI for Xamarin RadListView: a plain Xamarin.Forms ListView whose taps and pull-to-refresh come out as Telerik's events.
using System;
using Telerik.XamarinForms.DataControls.ListView;

namespace Telerik.XamarinForms.DataControls
{
    public class RadListView : Xamarin.Forms.ListView
    {
        public RadListView()
        {
            base.ItemTapped += (sender, e) => ItemTapped?.Invoke(this, new ItemTapEventArgs(e.Item));
            Refreshing += (sender, e) => PullToRefreshRequested?.Invoke(this, new PullToRefreshRequestedEventArgs());
        }

        /// <summary>Raised when a row is tapped, with the row's item.</summary>
        public new event EventHandler<ItemTapEventArgs> ItemTapped;

        /// <summary>Raised when the user pulls the list to refresh it; EndRefresh ends the refresh.</summary>
        public event EventHandler<PullToRefreshRequestedEventArgs> PullToRefreshRequested;

        public void EndRefresh(bool shouldAnimate)
        {
            EndRefresh();
        }
    }
}
