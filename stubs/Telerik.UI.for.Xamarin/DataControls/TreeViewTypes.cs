// Stand-in for Telerik UI for Xamarin tree view event arguments and load-on-demand context.
using System;

namespace Telerik.XamarinForms.DataControls.TreeView
{
    public class TreeViewItemEventArgs : EventArgs
    {
        public TreeViewItemEventArgs(object item)
        {
            Item = item;
        }

        public object Item { get; }
    }
}

namespace Telerik.XamarinForms.DataControls.TreeView.Commands
{
    /// <summary>The parameter of the load-on-demand command: the node to fill, and Finish to call once its children are set.</summary>
    public class TreeViewLoadOnDemandCommandContext
    {
        private readonly Action _finish;

        public TreeViewLoadOnDemandCommandContext(object item, Action finish)
        {
            Item = item;
            _finish = finish;
        }

        public object Item { get; }

        public void Finish()
        {
            _finish?.Invoke();
        }
    }
}
