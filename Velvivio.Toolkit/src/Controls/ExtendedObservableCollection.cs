/*
 * ObservableCollection that adds many items with a single collection-changed notification.
 * AddRange silences OnCollectionChanged while it clears and adds, then raises one Reset, so a
 * bound list redraws once instead of once per item. Count and indexer property changes are not
 * silenced and still fire per item.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;

namespace Velvivio.Toolkit.Controls
{
    public class ExtendedObservableCollection<T> : ObservableCollection<T>
    {
        private bool _suppressNotification;

        protected override void OnCollectionChanged(NotifyCollectionChangedEventArgs e)
        {
            if (!_suppressNotification)
            {
                base.OnCollectionChanged(e);
            }
        }

        public void AddRange(IEnumerable<T> list, bool isReplace)
        {
            // Throws before the flag is set, so a null list leaves notifications on.
            if (list == null)
                throw new ArgumentNullException(nameof(list));

            _suppressNotification = true;

            if (isReplace)
                Clear();

            foreach (T item in list)
            {
                Add(item);
            }
            _suppressNotification = false;
            // Reset tells listeners to reread the whole collection. It is raised even when the
            // list was empty and nothing changed.
            OnCollectionChanged(new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Reset));
        }
    }
}
