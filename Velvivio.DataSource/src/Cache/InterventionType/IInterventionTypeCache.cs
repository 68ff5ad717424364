namespace Velvivio.DataSource.Cache.InterventionType;

using System;
using System.Linq;
using System.Linq.Expressions;
using System.Threading.Tasks;
using System.Collections.Generic;

using Velvivio.Model.Intervention.Raw;
using Velvivio.Model.Intervention.Type;
using Velvivio.DataSource.Cache.SQLite;


/// <summary>
/// Intervention type cache interface.
/// </summary>
public interface IInterventionTypeCache
    : IManageCache<InterventionTypeMetadataRaw>,
        IRemoveCache,
        IMetadataCache<InterventionTypeMetadataRaw>
{
    /// <summary>
    /// Inserts the specified intervention types in the cache.
    /// </summary>
    Task Insert(IEnumerable<InterventionTypeRaw> types);

    /// <summary>
    /// Selects intervention types.
    /// </summary>
    Task<IList<IInterventionType>> Select(Func<InterventionTypeRaw, IInterventionType> builder);

    /// <summary>
    /// Removes the specified intervention type from the cache.
    /// </summary>
    Task Remove(Guid id);
}
