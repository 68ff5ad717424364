/*
 * Mutating and fluent helpers on lists: appending ranges, moving one element found by a callback,
 * index lookup by predicate, building lists inline and set-style tests. Append and AppendIf change
 * the list they receive and return it, so calls can be chained.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using MoreLinq;

namespace Velvivio.Toolkit.Extensions
{
    public static class ListExtension
    {
        public static void AddRange<T>(this IList<T> list, IEnumerable<T> otherList)
        {
            foreach (var item in otherList)
            {
                list.Add(item);
            }
        }

        /// <summary>
        /// searchIndex picks the element; its result must not be negative, and a value past the end
        /// leaves the list unchanged. newIndex counts positions after the element is removed, and
        /// any value past the end appends. E.g. [a, b, c, d] with index 1 and newIndex 5: b is
        /// removed, then appended, giving [a, c, d, b].
        /// </summary>
        public static IList<T> Move<T>(this IList<T> list, Func<IList<T>, int> searchIndex, int newIndex)
        {
            var currentIndex = searchIndex(list);

            if (currentIndex > (list.Count - 1))
            {
                return list;
            }

            var item = list[currentIndex];
            list.RemoveAt(currentIndex);

            if (newIndex > (list.Count - 1))
            {
                list.Add(item);
            }
            else
            {
                list.Insert(newIndex, item);
            }

            return list;
        }

        /// <summary>
        /// Moves the element found to the top of the list.
        /// </summary>
        public static IList<T> Move<T>(this IList<T> list, Func<IList<T>, int> searchIndex) => list.Move(searchIndex, 0);

        /// <summary>
        /// For reference types a missing match gives defaultValue, which is 0 unless set. IndexOf
        /// uses equality, so the index of the first element equal to the match is reported.
        /// </summary>
        public static int GetIndexOf<T>(this IList<T> list, Func<T, bool> predicate, int defaultValue = 0)
        {
            var element = list.FirstOrDefault(predicate);

            return element == null ? defaultValue : list.IndexOf(element);
        }

        public static List<TResult> ToList<T, TResult>(this IEnumerable<T> list, Func<T, TResult> selector)
        {
            return list.Select(selector).ToList();
        }

        public static List<T> Of<T>(T item) => new List<T> { item };

        public static List<T> Append<T>(this List<T> list, params T[] values)
        {
            list.AddRange(values);

            return list;
        }

        public static List<T> AppendIf<T>(this List<T> list, bool condition, params T[] values)
        {
            return condition ? list.Append(values) : list;
        }

        /// <summary>
        /// True when no two elements share a key, and true for an empty list. E.g. keys 1, 2, 1
        /// give 2 distinct keys against a count of 3, so the result is false.
        /// </summary>
        public static bool AllDifferent<T, TKey>(this List<T> list, Func<T, TKey> keySelector)
        {
            return list.Count == MoreEnumerable.DistinctBy(list, keySelector).Count();
        }

        /// <summary>
        /// True if any list element is among values. AllOf below needs every value to be present,
        /// and gives true when no values are passed.
        /// </summary>
        public static bool OneOf<T>(this IList<T> list, params T[] values) => list.Any(v => values.Contains(v));

        public static bool AllOf<T>(this IList<T> list, params T[] values) => values.All(v => list.Contains(v));
    }
}
