namespace Velvivio.DataSource.Cache.Customer.Equipment;

using System;
using System.Linq.Expressions;
using System.Threading.Tasks;
using System.Collections.Generic;

using Velvivio.Model.Customer.Equipment;
using Velvivio.Model.Customer.Raw;
using Velvivio.DataSource.Cache.SQLite;

/// <summary>
/// Cache interface for customer equipment type information.
/// </summary>
public interface ICustomerEquipmentTypeCache
    : IManageCache<CustomerEquipmentTypeInfoMetadataRaw>,
        IRemoveCache,
        IMetadataCache<CustomerEquipmentTypeInfoMetadataRaw>
{
    /// <summary>
    /// Inserts type info items.
    /// </summary>
    Task Insert(IEnumerable<CustomerEquipmentTypeInfoRaw> types);

    /// <summary>
    /// Inserts a type info item.
    /// </summary>
    Task Insert(CustomerEquipmentTypeInfoRaw type);

    /// <summary>
    /// Selects all type info items.
    /// </summary>
    Task<IList<ICustomerEquipmentTypeInfo>> Select(Func<CustomerEquipmentTypeInfoRaw, ICustomerEquipmentTypeInfo> builder);

    /// <summary>
    /// Selects the type info items matching the predicate, which is an expression tree rather than
    /// a delegate so it can be evaluated by the cache query. Each matching raw row is passed
    /// through the builder to produce the returned item.
    /// </summary>
    Task<IList<ICustomerEquipmentTypeInfo>> Select(
        Expression<Func<CustomerEquipmentTypeInfoRaw, bool>> predicateExpr,
        Func<CustomerEquipmentTypeInfoRaw, ICustomerEquipmentTypeInfo> builder);

    /// <summary>
    /// Finds a single type info item.
    /// </summary>
    Task<ICustomerEquipmentTypeInfo> Find(
        Guid id,
        Func<CustomerEquipmentTypeInfoRaw, ICustomerEquipmentTypeInfo> builder);

    /// <summary>
    /// Removes the type info item with the specified id from the cache. This is separate from the
    /// clearing offered by the inherited cache removal contract, which is not tied to one id.
    /// </summary>
    Task Remove(Guid id);
}
