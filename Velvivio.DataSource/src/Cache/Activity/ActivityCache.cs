/*
 * Reads appointment rows from the SQLite cache and turns them into activities, sorted and
 * optionally paged.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using System.Threading.Tasks;
using Velvivio.DataSource.Cache.SQLite;
using Velvivio.Model.Activity;
using Velvivio.Model.Appointment.Raw;
using Velvivio.Toolkit;
using Velvivio.Toolkit.Extensions;

namespace Velvivio.DataSource.Cache.Activity
{
    public class ActivityCache : IActivityCache
    {
        private readonly ISQLiteCache _sqliteCache;

        public ActivityCache(ISQLiteCache sqliteCache)
        {
            _sqliteCache = sqliteCache;
        }

        public async Task<Tuple<bool, IList<IActivity>>> Select<TKey>(Expression<Func<AppointmentRaw, bool>> predicateExpr, 
            Func<IActivity, TKey> order, Func<AppointmentRaw, Task<IActivity>> builder, IRight<Tuple<int, int>> range)
        {
            // All matching rows are loaded and every builder call runs concurrently through
            // Task.WhenAll; a builder may return null to drop a row, and nulls are filtered out
            // before sorting and counting.
            var plannings = (await Task.WhenAll((await _sqliteCache.SelectAsync(predicateExpr).ConfigureAwait(false)).Select(builder)).ConfigureAwait(false))
                .Where(a => a != null);

            // The range is (skip, take). With skip 20, take 10 and 25 activities, items 21 to 25
            // come back and the flag is true because 25 <= 30; with 40 activities it is false,
            // meaning more remain.
            if (range.IsRight)
            {
                var activityList = plannings.OrderBy(order).Skip(range.R.Item1).Take(range.R.Item2).ToList();
                return Tuple.Create(plannings.Count() <= range.R.Item1 + range.R.Item2, (IList<IActivity>) activityList);
            }

            // Without a range every activity is returned sorted, and the flag is always true.
            var list = plannings.OrderBy(order).ToList();
            return Tuple.Create(true, (IList<IActivity>)list);
        }

        /// <summary>
        /// Maps each matching row straight to a number, with no sorting, null removal or paging.
        /// </summary>
        public async Task<IList<float>> Select(Expression<Func<AppointmentRaw, bool>> predicateExpr, Func<AppointmentRaw, float> builder)
        {
            return (await _sqliteCache.SelectAsync(predicateExpr).ConfigureAwait(false)).Select(builder).ToList();
        }
    }
}
