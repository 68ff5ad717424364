namespace Velvivio.DataSource.Cache.CustomField;

using System.Threading.Tasks;
using System.Collections.Generic;

using SQLite;

using Velvivio.Model.CustomField;
using Velvivio.Model.CustomField.Raw;
using Velvivio.DataSource.Cache.SQLite;

/// <summary>
/// Custom field cachce.
/// </summary>
public interface ICustomFieldCache
    : IManageCache<CustomFieldMetadataRaw>,
    IRemoveCache,
    IMetadataCache<CustomFieldMetadataRaw>
{
    /// <summary>
    /// Inserts the specified custom fields into the cache.
    /// </summary>
    Task Insert(IEnumerable<CustomFieldRaw> customFields);

    /// <summary>
    /// Selects all custom fields from the cache.
    /// </summary>
    Task<IList<ICustomField>> Select(System.Func<CustomFieldRaw, ICustomField> builder);

    /// <summary>
    /// Removes the custom field with the specified id from the cache.
    /// </summary>
    Task Remove(System.Guid id);
}
