/*
 * Contract for reading cached appointment rows either as ordered, optionally paged activities or
 * as one number per row.
 */
using System;
using System.Collections.Generic;
using System.Linq.Expressions;
using System.Threading.Tasks;
using Velvivio.Model.Activity;
using Velvivio.Model.Appointment.Raw;
using Velvivio.Toolkit;

namespace Velvivio.DataSource.Cache.Activity
{
    public interface IActivityCache
    {
        /// <summary>
        /// In ActivityCache the bool is true when no further page remains past the requested range.
        /// </summary>
        Task<Tuple<bool, IList<IActivity>>> Select<TKey>(Expression<Func<AppointmentRaw, bool>> predicateExpr, Func<IActivity, TKey> order,
            Func<AppointmentRaw, Task<IActivity>> builder, IRight<Tuple<int, int>> range);

        Task<IList<float>> Select(Expression<Func<AppointmentRaw, bool>> predicateExpr, Func<AppointmentRaw, float> builder);
    }
}
