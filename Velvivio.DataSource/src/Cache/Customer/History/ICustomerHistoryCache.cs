namespace Velvivio.DataSource.Cache.Customer.History;

using System;
using System.Linq.Expressions;
using System.Threading.Tasks;
using System.Collections.Generic;

using Velvivio.Model.Customer.History;
using Velvivio.Model.Customer.Raw;
using Velvivio.DataSource.Cache.SQLite;

/// <summary>
/// Cache interface for customer history information.
/// </summary>
public interface ICustomerHistoryCache
    : IManageCache<CustomerHistoryMetadataRaw>,
        IRemoveCache,
        IMetadataCache<CustomerHistoryMetadataRaw>
{
    /// <summary>
    /// Inserts the specified client history items into the cache.
    /// </summary>
    Task Insert(IEnumerable<CustomerHistoryRaw> clientHistoryItems);

    /// <summary>
    /// Selects all root type client history items in the cache.
    /// </summary>
    Task<Tuple<int, IList<ICustomerHistory>>> SelectRoot<TKey>(
        Expression<Func<CustomerHistoryRaw, bool>> predicateExpr,
        Expression<Func<CustomerHistoryRaw, TKey>> orderExpr,
        int skipCount,
        int takeCount,
        Func<CustomerHistoryRaw, ICustomerHistory> builder);

    /// <summary>
    /// Selects all children type client history items of the
    /// root type client history item in the cache.
    /// </summary>
    Task<IList<ICustomerHistory>> SelectChildren<TKey>(
        Expression<Func<CustomerHistoryRaw, bool>> predicateExpr,
        Expression<Func<CustomerHistoryRaw, TKey>> orderExpr,
        Func<CustomerHistoryRaw, ICustomerHistory> builder);
}
