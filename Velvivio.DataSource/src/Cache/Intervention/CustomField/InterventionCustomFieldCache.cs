/*
 * Keeps one InterventionCustomFieldsRaw row per intervention in the SQLite cache and expands a
 * stored row into a list of custom fields through a caller-supplied builder. Find builds its key
 * from a Guid converted to a string. Remove takes the key already as a string, so callers must
 * pass the same string form that Guid.ToString produces, or nothing matches.
 */
using Velvivio.DataSource.Cache.SQLite;
using Velvivio.Model.Intervention.CustomField;
using Velvivio.Model.Intervention.Raw;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace Velvivio.DataSource.Cache.Intervention.CustomField
{
    public class InterventionCustomFieldCache : IInterventionCustomFieldCache
    {
        private readonly ISQLiteCache _sqliteCache;

        public InterventionCustomFieldCache(ISQLiteCache sqliteCache) => _sqliteCache = sqliteCache;

        public async Task Insert(IEnumerable<InterventionCustomFieldsRaw> customFields) => await _sqliteCache.InsertOrReplaceAllAsync(customFields).ConfigureAwait(false);

        public async Task Insert(InterventionCustomFieldsRaw customFields) => await _sqliteCache.InsertOrReplaceAsync(customFields).ConfigureAwait(false);

        public async Task<IList<IInterventionCustomField>> Find(Guid id, Func<InterventionCustomFieldsRaw, IList<IInterventionCustomField>> builder)
        {
            InterventionCustomFieldsRaw? result = await _sqliteCache.FindAsync<InterventionCustomFieldsRaw>(id.ToString()).ConfigureAwait(false);

            // An unknown id returns an empty list rather than null, so callers can iterate the
            // result directly. The builder is not called in that case.
            return result is not null ? builder(result) : new List<IInterventionCustomField>();
        }

        #region IRemoveCache
        public async Task Remove(string interventionId) => await _sqliteCache.DeleteAsync<InterventionCustomFieldsRaw>(interventionId).ConfigureAwait(false);

        /// <summary>
        /// Only the custom-field table is cleared, because this cache stores no metadata rows.
        /// </summary>
        public async Task RemoveAll() => await _sqliteCache.DeleteAllAsync<InterventionCustomFieldsRaw>().ConfigureAwait(false);
        #endregion
    }
}
