namespace Velvivio.DataSource.Cache.Customer.Equipment;

using System;
using System.Linq.Expressions;
using System.Threading.Tasks;
using System.Collections.Generic;

using Velvivio.Model.Customer.Equipment;
using Velvivio.Model.Customer.Raw;
using Velvivio.DataSource.Cache.SQLite;

/// <summary>
/// Cache interface for customer equipment energy information.
/// </summary>
public interface ICustomerEquipmentEnergyCache
    : IManageCache<CustomerEquipmentEnergyInfoMetadataRaw>,
    IRemoveCache,
    IMetadataCache<CustomerEquipmentEnergyInfoMetadataRaw>
{
    /// <summary>
    /// Inserts energy info items.
    /// </summary>
    Task Insert(IEnumerable<CustomerEquipmentEnergyInfoRaw> energies);

    /// <summary>
    /// Finds a single energy info item.
    /// </summary>
    Task<ICustomerEquipmentEnergyInfo> Find(
        Guid id,
        Func<CustomerEquipmentEnergyInfoRaw, ICustomerEquipmentEnergyInfo> builder);

    /// <summary>
    /// Selects all energy info items.
    /// </summary>
    Task<IList<ICustomerEquipmentEnergyInfo>> Select(Func<CustomerEquipmentEnergyInfoRaw, ICustomerEquipmentEnergyInfo> builder);
}
