namespace Velvivio.DataSource.Cache.Intervention.Equipment;

using System;
using System.Linq;
using System.Linq.Expressions;
using System.Threading.Tasks;
using System.Collections.Generic;

using Velvivio.Model.Intervention.Equipment;
using Velvivio.Model.Intervention.Raw;
using Velvivio.DataSource.Cache.SQLite;


/// <summary>
/// Intervention equipment cache interface
/// </summary>
public interface IInterventionEquipmentCache
    : IManageCache<InterventionEquipmentMetadataRaw>,
        IRemoveCache,
        IMetadataCache<InterventionEquipmentMetadataRaw>
{
    /// <summary>
    /// Inserts the specified intervention equipment in the cache.
    /// </summary>
    Task Insert(InterventionEquipmentRaw equipment);

    /// <summary>
    /// Inserts the specified intervention equipments in the cache.
    /// </summary>
    Task Insert(IEnumerable<InterventionEquipmentRaw> equipments);

    /// <summary>
    /// Selects equipments.
    /// </summary>
    Task<IList<IInterventionEquipmentInfo>> Select(Expression<Func<InterventionEquipmentRaw, bool>> predicateExpr,
        Func<InterventionEquipmentRaw, Task<IInterventionEquipmentInfo>> builder);

    /// <summary>
    /// Removes the specified intervention equipment from the cache.
    /// </summary>
    Task Remove(Guid id);
}
