namespace Velvivio.DataSource.Cache.Customer.Equipment;

using System;
using System.Linq;
using System.Linq.Expressions;
using System.Threading.Tasks;
using System.Collections.Generic;

using Velvivio.Model.Customer.Equipment;
using Velvivio.Model.Customer.Raw;
using Velvivio.DataSource.Cache.SQLite;

/// <summary>
/// Cache interface for customer equipment category information.
/// </summary>
public interface ICustomerEquipmentCategoryCache
    : IManageCache<CustomerEquipmentCategoryInfoMetadataRaw>,
    IRemoveCache,
    IMetadataCache<CustomerEquipmentCategoryInfoMetadataRaw>
{
    /// <summary>
    /// Inserts category info items.
    /// </summary>
    Task Insert(IEnumerable<CustomerEquipmentCategoryInfoRaw> categories);

    /// <summary>
    /// Inserts a category info item.
    /// </summary>
    Task Insert(CustomerEquipmentCategoryInfoRaw category);

    /// <summary>
    /// Finds a single category info item.
    /// </summary>
    Task<ICustomerEquipmentCategoryInfo> Find(
        Guid id,
        Func<CustomerEquipmentCategoryInfoRaw, ICustomerEquipmentCategoryInfo> builder);

    /// <summary>
    /// Selects all category info items.
    /// </summary>
    Task<IList<ICustomerEquipmentCategoryInfo>> Select(Func<CustomerEquipmentCategoryInfoRaw, ICustomerEquipmentCategoryInfo> builder);

    /// <summary>
    /// Removes the category with the specified id from the cache.
    /// </summary>
    Task Remove(Guid id);
}
