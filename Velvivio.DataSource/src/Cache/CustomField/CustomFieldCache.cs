/*
 * Stores and reads custom field records and their metadata through a shared SQLite cache, turning
 * stored rows into model objects with a caller-supplied builder. Writes go through Insert and
 * InsertMetadata and reads through Select. Remove deletes one record by id, and RemoveAll clears
 * both the record and metadata tables.
 */
using Velvivio.DataSource.Cache.SQLite;
using Velvivio.Model.CustomField;
using Velvivio.Model.CustomField.Raw;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace Velvivio.DataSource.Cache.CustomField
{
    public class CustomFieldCache : ICustomFieldCache
    {
        /// <summary>
        /// Every method goes through this single store, and the constructor takes it as given
        /// without a null check.
        /// </summary>
        private readonly ISQLiteCache _sqliteCache;

        public CustomFieldCache(ISQLiteCache sqliteCache)
        {
            _sqliteCache = sqliteCache;
        }

        public async Task Insert(IEnumerable<CustomFieldRaw> customFields)
        {
            await _sqliteCache.InsertOrReplaceAllAsync(customFields).ConfigureAwait(false);
        }

        public async Task<IList<ICustomField>> Select(Func<CustomFieldRaw, ICustomField> builder)
        {
            var customFields = await _sqliteCache.GetAllAsync<CustomFieldRaw>().ConfigureAwait(false);

            // Because ToList runs inside Task.Run, the builder maps every row on a thread-pool
            // thread before the await returns, not lazily when the caller enumerates the list.
            return await Task.Run(() => customFields.Select(builder).ToList()).ConfigureAwait(false);
        }

        public async Task InsertMetadata(CustomFieldMetadataRaw metadata)
        {
            await _sqliteCache.InsertOrReplaceAsync(metadata).ConfigureAwait(false);
        }

        public async Task Remove(Guid id)
        {
            await _sqliteCache.DeleteAsync<CustomFieldRaw>(id.ToString()).ConfigureAwait(false);
        }

        public async Task RemoveAll()
        {
            await Task.WhenAll(
                _sqliteCache.DeleteAllAsync<CustomFieldMetadataRaw>(),
                _sqliteCache.DeleteAllAsync<CustomFieldRaw>()).ConfigureAwait(false);
        }
    }
}
