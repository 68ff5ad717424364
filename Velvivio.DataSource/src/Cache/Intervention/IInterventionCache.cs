namespace Velvivio.DataSource.Cache.Intervention;

using System;
using System.Linq.Expressions;
using System.Threading.Tasks;
using System.Collections.Generic;

using Velvivio.Toolkit;
using Velvivio.Model.Intervention;
using Velvivio.Model.Intervention.Raw;
using Velvivio.Model.Appointment.Raw;
using Velvivio.DataSource.Cache.SQLite;

/// <summary>
/// Intervention cache interface.
/// </summary>
public interface IInterventionCache
    : IManageCache<InterventionMetadataRaw>,
        IRemoveCache,
        IMetadataCache<InterventionMetadataRaw>
{
    /// <summary>
    /// Gets an intervention with the specified id.
    /// </summary>
    Task<IIntervention> Get(Guid id, Func<InterventionRaw, Task<IIntervention>> builder);

    /// <summary>
    /// Selects a list of interventions.
    /// </summary>
    Task<Tuple<bool, IList<IIntervention>>> Select<TKey>(Expression<Func<InterventionRaw, bool>> predicateExpr,
        Func<IIntervention, TKey> order, Func<InterventionRaw, Task<IIntervention>> builder, IRight<Tuple<int, int>> range);

    /// <summary>
    /// Selects interventions of the specified appointments from the cache.
    /// </summary>
    Task<Tuple<bool, IList<IIntervention>>> Select<TKey>(
        Expression<Func<AppointmentRaw, bool>> predicateExpr,
        Func<IIntervention, TKey> order,
        Func<AppointmentRaw, Task<IIntervention>> builder,
        IRight<Tuple<int, int>> range);

    /// <summary>
    /// Inserts the specified interventions in the cache.
    /// </summary>
    Task Insert(IEnumerable<InterventionRaw> interventions);

    /// <summary>
    /// Inserts a specified intervention in the cache.
    /// </summary>
    Task Insert(InterventionRaw intervention);

    /// <summary>
    /// Returns the number of interventions in the cache.
    /// </summary>
    Task<int> Count();
}
