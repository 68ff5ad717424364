namespace Velvivio.DataSource.Cache.Intervention.CustomField;

using System;
using System.Threading.Tasks;
using System.Collections.Generic;

using Velvivio.Model.Intervention.CustomField;
using Velvivio.Model.Intervention.Raw;
using Velvivio.DataSource.Cache.SQLite;

/// <summary>
/// Intervention custom field cache interface.
/// </summary>
public interface IInterventionCustomFieldCache
    : IRemoveCache
{
    /// <summary>
    /// Inserts the specified custom fields in the cache.
    /// </summary>
    Task Insert(IEnumerable<InterventionCustomFieldsRaw> customField);

    /// <summary>
    /// Inserts the specified custom fields in the cache.
    /// </summary>
    Task Insert(InterventionCustomFieldsRaw customField);

    /// <summary>
    /// Gets the custom fields with the specified id.
    /// </summary>
    Task<IList<IInterventionCustomField>> Find(Guid id, Func<InterventionCustomFieldsRaw, IList<IInterventionCustomField>> builder);

    /// <summary>
    /// Removes the custom fields identified by the specified internal name. Unlike the other caches
    /// in this project, removal here is keyed by a string name, while lookup by Find is keyed by a
    /// Guid.
    /// </summary>
    Task Remove(string internalName);
}
