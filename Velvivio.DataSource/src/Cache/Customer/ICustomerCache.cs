namespace Velvivio.DataSource.Cache.Customer;

using System;
using System.Linq.Expressions;
using System.Threading.Tasks;
using System.Collections.Generic;

using Velvivio.Model.Customer;
using Velvivio.Model.Customer.Raw;
using Velvivio.DataSource.Cache.SQLite;

/// <summary>
/// Cache interface for customer information.
/// </summary>
public interface ICustomerCache
    : IManageCache<CustomerInfoMetadataRaw>,
    IRemoveCache,
    IMetadataCache<CustomerInfoMetadataRaw>
{
    /// <summary>
    /// Inserts the specified customer in the cache.
    /// </summary>
    Task Insert(CustomerInfoRaw customer);

    /// <summary>
    /// Inserts the specified customers in the cache.
    /// </summary>
    Task Insert(IEnumerable<CustomerInfoRaw> customers);

    /// <summary>
    /// Selects a list of customers.
    /// </summary>
    Task<Tuple<string, int, List<ICustomerInfo>>> Select<TKey>(
        Expression<Func<CustomerInfoRaw, TKey>> orderExpr,
        int skipCount,
        int takeCount,
        Func<CustomerInfoRaw, ICustomerInfo> builder, System.Threading.CancellationTokenSource cancellationTokenSource);

    /// <summary>
    /// Selects a list of customers.
    /// </summary>
    Task<Tuple<string, int, List<ICustomerInfo>>> Select<TKey>(
        string search,
        Func<CustomerInfoRaw, bool> predicate,
        Func<CustomerInfoRaw, TKey> order,
        int skipCount,
        int takeCount,
        Func<CustomerInfoRaw, ICustomerInfo> builder, System.Threading.CancellationTokenSource cancellationTokenSource);

    /// <summary>
    /// Gets a customer by the specified id.
    /// </summary>
    Task<ICustomerInfo> Get(Guid id, Func<CustomerInfoRaw, ICustomerInfo> builder);

    /// <summary>
    /// Checks if a customer exists in the cache.
    /// </summary>
    Task<bool> IsExist(Func<CustomerInfoRaw, bool> predicate);
}
