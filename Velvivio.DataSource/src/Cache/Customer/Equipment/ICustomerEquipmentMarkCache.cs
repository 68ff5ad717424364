namespace Velvivio.DataSource.Cache.Customer.Equipment;

using System;
using System.Linq.Expressions;
using System.Threading.Tasks;
using System.Collections.Generic;

using Velvivio.Model.Customer.Equipment;
using Velvivio.Model.Customer.Raw;
using Velvivio.DataSource.Cache.SQLite;

/// <summary>
/// Cache interface for customer equipment mark information.
/// </summary>
public interface ICustomerEquipmentMarkCache
    : IManageCache<CustomerEquipmentMarkInfoMetadataRaw>,
    IRemoveCache,
    IMetadataCache<CustomerEquipmentMarkInfoMetadataRaw>
{
    /// <summary>
    /// Inserts mark info items.
    /// </summary>
    Task Insert(IEnumerable<CustomerEquipmentMarkInfoRaw> marks);

    /// <summary>
    /// Inserts a mark info item.
    /// </summary>
    Task Insert(CustomerEquipmentMarkInfoRaw mark);

    /// <summary>
    /// Selects all mark info items.
    /// </summary>
    Task<IList<ICustomerEquipmentMarkInfo>> Select(Func<CustomerEquipmentMarkInfoRaw, ICustomerEquipmentMarkInfo> builder);

    /// <summary>
    /// Finds a single mark info item.
    /// </summary>
    Task<ICustomerEquipmentMarkInfo> Find(
        Guid id,
        Func<CustomerEquipmentMarkInfoRaw, ICustomerEquipmentMarkInfo> builder);

    /// <summary>
    /// Removes the mark with the specified id.
    /// </summary>
    Task Remove(Guid id);
}
