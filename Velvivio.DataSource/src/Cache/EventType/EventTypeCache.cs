/*
 * Caches event types and their metadata in SQLite and maps stored rows to event type models with a
 * caller-supplied builder. Select filters and orders rows in the cache before mapping them, while
 * the other methods insert types, remove one by id, or clear both tables.
 */
using Velvivio.DataSource.Cache.SQLite;
using Velvivio.Model.EventType;
using Velvivio.Model.EventType.Raw;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using System.Threading.Tasks;

namespace Velvivio.DataSource.Cache.EventType
{
    public class EventTypeCache : IEventTypeCache
    {
        private readonly ISQLiteCache _sqliteCache;

        public EventTypeCache(ISQLiteCache sqliteCache)
        {
            _sqliteCache = sqliteCache;
        }

        public async Task Insert(IEnumerable<EventTypeRaw> eventTypes)
        {
            await _sqliteCache.InsertOrReplaceAllAsync(eventTypes).ConfigureAwait(false);
        }

        public async Task<IList<IEventType>> Select<TKey>(
            Expression<Func<EventTypeRaw, bool>> predicateExpr,
            Expression<Func<EventTypeRaw, TKey>> orderExpr,
            Func<EventTypeRaw, IEventType> builder)
        {
            // The filter, the ordering key and a true flag go to the cache in one call, so the
            // builder sees rows in the order SelectAsync returns them.
            var eventTypes = await _sqliteCache
                .SelectAsync(predicateExpr, orderExpr, true)
                .ConfigureAwait(false);

            // Mapping runs on a thread-pool thread, ToList keeps the row order, and all rows are
            // mapped before the await returns.
            return await Task.Run(() => eventTypes.Select(builder).ToList()).ConfigureAwait(false);
        }

        public async Task InsertMetadata(EventTypeMetadataRaw metadata)
        {
            await _sqliteCache.InsertOrReplaceAsync(metadata).ConfigureAwait(false);
        }

        public async Task Remove(Guid id)
        {
            await _sqliteCache.DeleteAsync<EventTypeRaw>(id.ToString()).ConfigureAwait(false);
        }

        public async Task RemoveAll()
        {
            await Task.WhenAll(
                _sqliteCache.DeleteAllAsync<EventTypeMetadataRaw>(),
                _sqliteCache.DeleteAllAsync<EventTypeRaw>()).ConfigureAwait(false);
        }
    }
}
