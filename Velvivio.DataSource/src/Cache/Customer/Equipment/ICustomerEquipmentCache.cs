namespace Velvivio.DataSource.Cache.Customer.Equipment;

using System.Threading.Tasks;
using System.Collections.Generic;

using SQLite;

using Velvivio.Model.Customer.Equipment;
using Velvivio.Model.Customer.Raw;
using Velvivio.DataSource.Cache.SQLite;

/// <summary>
/// Cache interface for customer equipment information.
/// </summary>
public interface ICustomerEquipmentCache
    : IManageCache<CustomerEquipmentInfoMetadataRaw>,
    IRemoveCache,
    IMetadataCache<CustomerEquipmentInfoMetadataRaw>
{
    /// <summary>
    /// Inserts equipment items.
    /// </summary>
    Task Insert(IEnumerable<CustomerEquipmentInfoRaw> equipments);

    /// <summary>
    /// Inserts an equipment item.
    /// </summary>
    Task Insert(CustomerEquipmentInfoRaw equipment);

    /// <summary>
    /// Selects equipment info's with the matching predicate.
    /// </summary>
    Task<IList<ICustomerEquipmentInfo>> Select(System.Linq.Expressions.Expression<System.Func<CustomerEquipmentInfoRaw, bool>> predicateExpr,
        System.Func<CustomerEquipmentInfoRaw, ICustomerEquipmentInfo> builder);

    /// <summary>
    /// Removes the equipment with the specified id.
    /// </summary>
    Task Remove(System.Guid guid);

    /// <summary>
    /// Finds customer equipment info with the matching id.
    /// </summary>
    Task<ICustomerEquipmentInfo> Find(
        System.Guid id,
        System.Func<CustomerEquipmentInfoRaw, ICustomerEquipmentInfo> builder);
}
