// Stand-in for Telerik UI for Xamarin RadListView: a plain Xamarin.Forms ListView whose taps and pull-to-refresh come out as Telerik's events.
using System;
using System.Collections;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using Telerik.XamarinForms.DataControls.ListView;

namespace Telerik.XamarinForms.DataControls
{
    public class RadListView : Xamarin.Forms.ListView
    {
        public RadListView()
        {
            base.ItemTapped += (sender, e) => ItemTapped?.Invoke(this, new ItemTapEventArgs(e.Item));
            Refreshing += (sender, e) => PullToRefreshRequested?.Invoke(this, new PullToRefreshRequestedEventArgs());
            SelectedItems.CollectionChanged += (sender, e) =>
            {
                // As in Telerik, clearing SelectedItems clears the selection (the base SelectedItem
                // too), so the same row can be picked again.
                if (e.Action == NotifyCollectionChangedAction.Reset)
                    SelectedItem = null;
                SelectionChanged?.Invoke(this, e);
            };
            ItemSelected += (sender, e) =>
            {
                if (e.SelectedItem != null && !SelectedItems.Contains(e.SelectedItem))
                {
                    while (SelectedItems.Count > 0)
                        SelectedItems.RemoveAt(0);
                    SelectedItems.Add(e.SelectedItem);
                }
            };
        }

        public static readonly Xamarin.Forms.BindableProperty IsItemsReorderEnabledProperty =
            Xamarin.Forms.BindableProperty.Create(nameof(IsItemsReorderEnabled), typeof(bool), typeof(RadListView), false);

        /// <summary>Whether the user may drag rows to another place.</summary>
        public bool IsItemsReorderEnabled
        {
            get => (bool)GetValue(IsItemsReorderEnabledProperty);
            set => SetValue(IsItemsReorderEnabledProperty, value);
        }

        /// <summary>A row dragged from one place to another: the bound list itself is reordered.</summary>
        public bool MoveItem(int from, int to)
        {
            if (!IsItemsReorderEnabled || !(ItemsSource is IList list) || from < 0 || to < 0 || from >= list.Count || to >= list.Count)
                return false;
            var item = list[from];
            list.RemoveAt(from);
            list.Insert(to, item);
            return true;
        }

        /// <summary>The selected rows' items (one at most here).</summary>
        public ObservableCollection<object> SelectedItems { get; } = new ObservableCollection<object>();

        /// <summary>Raised when SelectedItems changes.</summary>
        public event NotifyCollectionChangedEventHandler SelectionChanged;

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
