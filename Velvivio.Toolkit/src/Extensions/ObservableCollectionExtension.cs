/*
 * Keeps an ObservableCollection ordered by moving or inserting single items instead of rebuilding
 * it, so bound views get per-item remove and add notifications. Each sort or insert method takes a
 * sorted snapshot with LINQ, reads target positions from it by IndexOf, then edits the live
 * collection. Items are located by equality, so they should be distinct under Equals. The two-key
 * forms order by the first key and break ties by the second, both in the same direction.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;

using MoreLinq;

namespace Velvivio.Toolkit.Extensions
{
    public static class ObservableCollectionExtension
    {
        /// <summary>
        /// Clear raises one reset notification, then each new item raises its own add.
        /// </summary>
        public static void ResetContent<TSource>(this ObservableCollection<TSource> collection, IEnumerable<TSource> newContent)
        {
            collection.Clear();
            foreach (var item in newContent)
            {
                collection.Add(item);
            }
        }

        /// <summary>
        /// Items are placed in snapshot order. When item k is handled, positions 0 to k-1 already
        /// hold the first k snapshot items, so its old index is k or more and removing it cannot
        /// shift them. E.g. [3, 1, 2] ascending: 1 moves to 0 giving [1, 3, 2], then 2 moves to 1
        /// giving [1, 2, 3], and 3 is already at 2.
        /// </summary>
        public static void Sort<TSource, TKey1, TKey2>(this ObservableCollection<TSource> collection, Func<TSource, TKey1> keySelector1, Func<TSource, TKey2> keySelector2, bool isAscending)
        {
            var orderedView = isAscending
                                ? collection.OrderBy(keySelector1).ThenBy(keySelector2).ToList()
                                : collection.OrderByDescending(keySelector1).ThenByDescending(keySelector2).ToList();

            foreach (var item in orderedView)
            {
                var oldIndex = collection.IndexOf(item);
                var newIndex = orderedView.IndexOf(item);

                if (oldIndex != -1 && newIndex != -1 && oldIndex != newIndex)
                {
                    collection.Remove(item);
                    collection.Insert(newIndex, item);
                }
            }
        }

        /// <summary>
        /// Repositions one item in a collection whose other items are already sorted, such as after
        /// the item's key changed. Its target is its index in the full sorted snapshot, so removing
        /// and reinserting it there sorts the whole collection. E.g. keys [1, 3, 5, 2] with the
        /// item keyed 2: its snapshot index is 1, so it moves from 3 to 1, giving [1, 2, 3, 5].
        /// </summary>
        public static void Sort<TSource, TKey>(this ObservableCollection<TSource> collection, TSource item, Func<TSource, TKey> keySelector, bool isAscending = true)
        {
            var orderedView = isAscending
                                ? collection.OrderBy(keySelector).ToList()
                                : collection.OrderByDescending(keySelector).ToList();

            var oldIndex = collection.IndexOf(item);
            var newIndex = orderedView.IndexOf(item);

            // An item that is not in the collection is left out rather than added.
            if (oldIndex == -1 || newIndex == -1)
            {
                return;
            }

            if (oldIndex == newIndex)
            {
                return;
            }

            collection.Remove(item);
            collection.Insert(newIndex, item);
        }

        /// <summary>
        /// Does the same single-item repositioning, with a secondary key to order ties.
        /// </summary>
        public static void Sort<TSource, TKey1, TKey2>(this ObservableCollection<TSource> collection, TSource item, Func<TSource, TKey1> keySelector1, Func<TSource, TKey2> keySelector2, bool isAscending)
        {
            var orderedView = isAscending
                                ? collection.OrderBy(keySelector1).ThenBy(keySelector2).ToList()
                                : collection.OrderByDescending(keySelector1).ThenByDescending(keySelector2).ToList();

            var oldIndex = collection.IndexOf(item);
            var newIndex = orderedView.IndexOf(item);

            if (oldIndex == -1 || newIndex == -1)
            {
                return;
            }

            if (oldIndex == newIndex)
            {
                return;
            }

            collection.Remove(item);
            collection.Insert(newIndex, item);
        }

        /// <summary>
        /// Wraps the item in a list so the batch form below does the work.
        /// </summary>
        public static void AddSorted<TSource, TKey>(this ObservableCollection<TSource> collection, TSource item, Func<TSource, TKey> keySelector, bool isAscending = true)
        {
            collection.AddSorted(new List<TSource> { item }, keySelector, isAscending);
        }

        public static void AddSorted<TSource, TKey1, TKey2>(this ObservableCollection<TSource> collection, TSource item, Func<TSource, TKey1> keySelector1, Func<TSource, TKey2> keySelector2, bool isAscending)
        {
            collection.AddSorted(new List<TSource> { item }, keySelector1, keySelector2, isAscending);
        }

        /// <summary>
        /// The collection must already be sorted by the same key and direction for the positions to
        /// be right. E.g. [1, 4, 6] plus [5, 2]: the merged order [1, 2, 4, 5, 6] puts 2 at 1 and 5
        /// at 3, and inserting them in that order gives [1, 2, 4, 5, 6]. OrderBy is stable and
        /// existing items come first in the merge, so a new item lands after existing ones with an
        /// equal key.
        /// </summary>
        public static void AddSorted<TSource, TKey>(this ObservableCollection<TSource> collection, List<TSource> items, Func<TSource, TKey> keySelector, bool isAscending)
        {
            // Each index is computed from the merged and sorted list built before any insertion,
            // so items are inserted in the order they take in that list.
            var tempList = collection.ToList();

            tempList.AddRange(items);

            var orderedView = isAscending
                                ? tempList.OrderBy(keySelector).ToList()
                                : tempList.OrderByDescending(keySelector).ToList();

            foreach (var item in items.OrderBy(i => orderedView.IndexOf(i)))
            {
                var newIndex = orderedView.IndexOf(item);

                if (newIndex != -1)
                {
                    // Insert at Count already appends; Add covers an index beyond the current
                    // count.
                    if (newIndex > collection.Count)
                    {
                        collection.Add(item);
                    }
                    else
                    {
                        collection.Insert(newIndex, item);
                    }
                }
            }
        }

        /// <summary>
        /// Batch insert with a secondary key; apart from the tie-break it follows the single-key
        /// batch form above.
        /// </summary>
        public static void AddSorted<TSource, TKey1, TKey2>(this ObservableCollection<TSource> collection, List<TSource> items, Func<TSource, TKey1> keySelector1, Func<TSource, TKey2> keySelector2, bool isAscending)
        {
            var tempList = collection.ToList();

            tempList.AddRange(items);

            var orderedView = isAscending
                                ? tempList.OrderBy(keySelector1).ThenBy(keySelector2).ToList()
                                : tempList.OrderByDescending(keySelector1).ThenByDescending(keySelector2).ToList();

            foreach (var item in items.OrderBy(i => orderedView.IndexOf(i)))
            {
                var newIndex = orderedView.IndexOf(item);

                if (newIndex != -1)
                {
                    if (newIndex > collection.Count)
                    {
                        collection.Add(item);
                    }
                    else
                    {
                        collection.Insert(newIndex, item);
                    }
                }
            }
        }
    }
}
