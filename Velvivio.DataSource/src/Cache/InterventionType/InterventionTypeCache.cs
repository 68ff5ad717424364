/*
 * Caches intervention types and their metadata in SQLite and reads all of them back as models
 * through a caller-supplied builder. It can also remove one type by id or clear both tables.
 */
using Velvivio.DataSource.Cache.SQLite;
using Velvivio.Model.Intervention.Raw;
using Velvivio.Model.Intervention.Type;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace Velvivio.DataSource.Cache.InterventionType
{
    public class InterventionTypeCache : IInterventionTypeCache
    {
        private readonly ISQLiteCache _sqliteCache;

        public InterventionTypeCache(ISQLiteCache sqliteCache)
        {
            _sqliteCache = sqliteCache;
        }

        public async Task Insert(IEnumerable<InterventionTypeRaw> types)
        {
            await _sqliteCache.InsertOrReplaceAllAsync(types).ConfigureAwait(false);
        }

        public async Task<IList<IInterventionType>> Select(Func<InterventionTypeRaw, IInterventionType> builder)
        {
            // No filter is applied here, so the list holds one model for each row that GetAllAsync
            // returns.
            var interventionTypes = await _sqliteCache.GetAllAsync<InterventionTypeRaw>().ConfigureAwait(false);

            // The builder maps each row on a thread-pool thread, and ToList completes the mapping
            // before the list is returned.
            return await Task.Run(() => interventionTypes.Select(builder).ToList()).ConfigureAwait(false);
        }

        public async Task InsertMetadata(InterventionTypeMetadataRaw metadata)
        {
            await _sqliteCache.InsertOrReplaceAsync(metadata).ConfigureAwait(false);
        }

        public async Task Remove(Guid id)
        {
            await _sqliteCache.DeleteAsync<InterventionTypeRaw>(id.ToString()).ConfigureAwait(false);
        }

        public async Task RemoveAll()
        {
            // The two deletes run concurrently, and if either fails, the awaited call throws.
            await Task.WhenAll(
                _sqliteCache.DeleteAllAsync<InterventionTypeMetadataRaw>(),
                _sqliteCache.DeleteAllAsync<InterventionTypeRaw>()).ConfigureAwait(false);
        }
    }
}
