/*
 * Picks ascending or descending ordering from a flag, letting callers choose the sort direction at
 * runtime without branching.
 */
using Velvivio.Model.Cache;
using SQLite;
using System;
using System.Linq;
using System.Linq.Expressions;

namespace Velvivio.DataSource.Cache.SQLite
{
    public static class SQLiteExtension
    {
        public static AsyncTableQuery<T> OrderBy<T, TKey>(this AsyncTableQuery<T> query, Expression<Func<T, TKey>> orderExpr, bool isAsc)
            where T : class, new() => isAsc ? query.OrderBy(orderExpr) : query.OrderByDescending(orderExpr);
    }
}
