/*
 * LINQ helpers: two return the first or last element only when it passes a test, and overloads of
 * Where, OrderBy, Skip, Take, Select and ToList take a CancellationTokenSource. Each overload
 * checks the token once, when called, then hands off to the System.Linq or MoreLinq operator of
 * the same name; a null token source skips the check. The returned queries stay deferred, so a
 * cancellation after the call is not checked while they are enumerated. ToList is the only one
 * that runs the query, right after its check.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using MoreLinq;

namespace Velvivio.Toolkit.Extensions
{
    public static class EnumerableExtension
    {
        /// <summary>
        /// The queue keeps enumeration order, so the first element is dequeued first.
        /// </summary>
        public static Queue<T> ToQueue<T>(this IEnumerable<T> list) => new Queue<T>(list);

        /// <summary>
        /// Unlike LastOrDefault(predicate), looks only at the last element: for [a, b] with b
        /// failing the test the result is null even if a passes. An empty list, a null last element
        /// or a null predicate all give null.
        /// </summary>
        public static T OnlyLastOrDefault<T>(this IEnumerable<T> list, Func<T, bool> predicate) where T : class
        {
            var lastElement = list.LastOrDefault();

            if (lastElement == null)
            {
                return null;
            }

            if (predicate != null && predicate(lastElement))
            {
                return lastElement;
            }
            else
            {
                return null;
            }
        }

        /// <summary>
        /// Applies the same rule to the first element, so the result is non-null only when the
        /// sequence starts with an element that passes.
        /// </summary>
        public static T OnlyFirstOrDefault<T>(this IEnumerable<T> list, Func<T, bool> predicate) where T : class
        {
            var firstElement = list.FirstOrDefault();

            if (firstElement == null)
            {
                return null;
            }

            if (predicate != null && predicate(firstElement))
            {
                return firstElement;
            }
            else
            {
                return null;
            }
        }

        public static IEnumerable<T> Where<T>(this IEnumerable<T> list, Func<T, bool> predicate, CancellationTokenSource cancellationToken) where T : class
        {
            // Throws OperationCanceledException at call time if cancellation was requested; the
            // filter itself runs lazily when enumerated.
            cancellationToken?.Token.ThrowIfCancellationRequested();

            return list.Where(predicate);
        }

        public static IOrderedEnumerable<T> OrderBy<T, TKey>(this IEnumerable<T> list, Func<T, TKey> keySelector, CancellationTokenSource cancellationToken) where T : class
        {
            cancellationToken?.Token.ThrowIfCancellationRequested();

            return list.OrderBy(keySelector);
        }

        /// <summary>
        /// Resolves to MoreLinq's OrderBy, which sorts ascending or descending according to the
        /// OrderByDirection given.
        /// </summary>
        public static IOrderedEnumerable<T> OrderBy<T, TKey>(this IEnumerable<T> list, Func<T, TKey> keySelector, OrderByDirection direction, CancellationTokenSource cancellationToken) where T : class
        {
            cancellationToken?.Token.ThrowIfCancellationRequested();

            return list.OrderBy(keySelector, direction);
        }

        public static IEnumerable<T> Skip<T>(this IEnumerable<T> list, int count, CancellationTokenSource cancellationToken) where T : class
        {
            cancellationToken?.Token.ThrowIfCancellationRequested();

            return list.Skip(count);
        }

        public static IEnumerable<T> Take<T>(this IEnumerable<T> list, int count, CancellationTokenSource cancellationToken) where T : class
        {
            cancellationToken?.Token.ThrowIfCancellationRequested();

            return list.Take(count);
        }

        public static IEnumerable<TResult> Select<T, TResult>(this IEnumerable<T> list, Func<T, TResult> selector, CancellationTokenSource cancellationToken) where T : class
        {
            cancellationToken?.Token.ThrowIfCancellationRequested();

            return list.Select(selector);
        }

        public static List<T> ToList<T>(this IEnumerable<T> list, CancellationTokenSource cancellationToken)
        {
            cancellationToken?.Token.ThrowIfCancellationRequested();

            return list.ToList();
        }
    }
}
