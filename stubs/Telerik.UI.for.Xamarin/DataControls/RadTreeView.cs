// Stand-in for Telerik UI for Xamarin RadTreeView: a plain Xamarin.Forms ListView of the visible nodes; tapping a node expands or collapses it.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.Linq;
using System.Windows.Input;
using Telerik.XamarinForms.DataControls.TreeView;
using Telerik.XamarinForms.DataControls.TreeView.Commands;
using Xamarin.Forms;

namespace Telerik.XamarinForms.DataControls
{
    /// <summary>
    /// Children follow their parent in this flat list with no indentation or expand marker, whereas
    /// RadTreeView draws each level indented.
    /// </summary>
    public class RadTreeView : Xamarin.Forms.ListView
    {
        /// <summary>The root nodes. The list itself shows the visible nodes: the roots and the children of expanded nodes.</summary>
        public static new readonly BindableProperty ItemsSourceProperty = BindableProperty.Create(
            nameof(ItemsSource), typeof(IEnumerable), typeof(RadTreeView),
            propertyChanged: (b, o, n) => ((RadTreeView)b).OnRootsChanged((IEnumerable)o, (IEnumerable)n));

        /// <summary>Name of the node property holding its children.</summary>
        public static readonly BindableProperty ItemsSourcePathProperty = BindableProperty.Create(
            nameof(ItemsSourcePath), typeof(string), typeof(RadTreeView),
            propertyChanged: (b, o, n) => ((RadTreeView)b).Rebuild());

        /// <summary>Run with a TreeViewLoadOnDemandCommandContext before a node is expanded, when it can execute.</summary>
        public static readonly BindableProperty LoadChildrenOnDemandCommandProperty = BindableProperty.Create(
            nameof(LoadChildrenOnDemandCommand), typeof(ICommand), typeof(RadTreeView));

        private readonly ObservableCollection<object> _visibleNodes = new ObservableCollection<object>();
        private readonly HashSet<object> _expandedNodes = new HashSet<object>();

        public RadTreeView()
        {
            base.ItemsSource = _visibleNodes;
            base.ItemTapped += OnNodeTapped;
        }

        public new IEnumerable ItemsSource
        {
            get => (IEnumerable)GetValue(ItemsSourceProperty);
            set => SetValue(ItemsSourceProperty, value);
        }

        public string ItemsSourcePath
        {
            get => (string)GetValue(ItemsSourcePathProperty);
            set => SetValue(ItemsSourcePathProperty, value);
        }

        public ICommand LoadChildrenOnDemandCommand
        {
            get => (ICommand)GetValue(LoadChildrenOnDemandCommandProperty);
            set => SetValue(LoadChildrenOnDemandCommandProperty, value);
        }

        /// <summary>Raised when a node is tapped, with the node's item.</summary>
        public new event EventHandler<TreeViewItemEventArgs> ItemTapped;

        private void OnNodeTapped(object sender, ItemTappedEventArgs e)
        {
            ItemTapped?.Invoke(this, new TreeViewItemEventArgs(e.Item));

            if (_expandedNodes.Remove(e.Item))
            {
                Rebuild();
                return;
            }

            var context = new TreeViewLoadOnDemandCommandContext(e.Item, () => Expand(e.Item));
            var command = LoadChildrenOnDemandCommand;
            if (command != null && command.CanExecute(context))
                command.Execute(context);
            else
                Expand(e.Item);
        }

        private void Expand(object item)
        {
            if (!GetChildren(item).Any())
                return;

            _expandedNodes.Add(item);
            Rebuild();
        }

        private void OnRootsChanged(IEnumerable oldRoots, IEnumerable newRoots)
        {
            if (oldRoots is INotifyCollectionChanged oldObservable)
                oldObservable.CollectionChanged -= OnRootCollectionChanged;
            if (newRoots is INotifyCollectionChanged newObservable)
                newObservable.CollectionChanged += OnRootCollectionChanged;

            _expandedNodes.Clear();
            Rebuild();
        }

        private void OnRootCollectionChanged(object sender, NotifyCollectionChangedEventArgs e) => Rebuild();

        private void Rebuild()
        {
            _visibleNodes.Clear();
            if (ItemsSource != null)
                AddVisible(ItemsSource.Cast<object>());
        }

        private void AddVisible(IEnumerable<object> nodes)
        {
            foreach (var node in nodes.ToList())
            {
                _visibleNodes.Add(node);
                if (_expandedNodes.Contains(node))
                    AddVisible(GetChildren(node));
            }
        }

        private IEnumerable<object> GetChildren(object node)
        {
            var path = ItemsSourcePath;
            if (node == null || string.IsNullOrEmpty(path))
                return Enumerable.Empty<object>();

            var children = node.GetType().GetProperty(path)?.GetValue(node) as IEnumerable;
            return children?.Cast<object>() ?? Enumerable.Empty<object>();
        }
    }
}
