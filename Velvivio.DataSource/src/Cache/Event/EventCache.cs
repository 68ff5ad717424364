/*
 * Caches event records and their metadata in SQLite and builds event or calendar appointment
 * models from them with asynchronous builders. Both Select overloads filter rows in the cache by
 * an expression, run the builder for each matching row concurrently, and drop rows whose builder
 * yields null. The remaining methods insert events, remove one by id, or clear both tables.
 */
using Velvivio.DataSource.Cache.SQLite;
using Velvivio.Model.Appointment.Calendar;
using Velvivio.Model.Event;
using Velvivio.Model.Event.Raw;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using System.Threading.Tasks;

namespace Velvivio.DataSource.Cache.Event
{
    public class EventCache : IEventCache
    {
        private readonly ISQLiteCache _sqliteCache;

        public EventCache(ISQLiteCache sqliteCache)
        {
            _sqliteCache = sqliteCache;
        }

        public async Task Insert(EventRaw @event)
        {
            await _sqliteCache.InsertOrReplaceAsync(@event).ConfigureAwait(false);
        }

        public async Task Insert(IEnumerable<EventRaw> events)
        {
            await _sqliteCache.InsertOrReplaceAllAsync(events).ConfigureAwait(false);
        }

        public async Task<IList<IEvent>> Select<TKey>(
            Expression<Func<EventRaw, bool>> predicateExpr, Func<EventRaw, Task<IEvent>> builder)
        {
            // Task.WhenAll invokes the builder once per row as it enumerates them and keeps input
            // order in its result array. If any builder fails, the awaited call throws.
            var events = await Task.WhenAll((await _sqliteCache.SelectAsync(predicateExpr).ConfigureAwait(false))
                .Select(builder)).ConfigureAwait(false);

            // A builder that returns null drops its row: rows A, B and C, with B built as null,
            // give a list of A and C.
            return events.Where(x => !(x is null)).ToList();
        }

        public async Task<IList<CalendarEventAppointment>> Select(Expression<Func<EventRaw, bool>> predicateExpr,
            Func<EventRaw, Task<CalendarEventAppointment>> builder)
        {
            var eventAppointments = await Task.WhenAll((await _sqliteCache.SelectAsync(predicateExpr).ConfigureAwait(false))
                .Select(builder)).ConfigureAwait(false);

            return eventAppointments.Where(a => !(a is null)).ToList();
        }

        public async Task InsertMetadata(EventMetadataRaw metadata)
        {
            await _sqliteCache.InsertOrReplaceAsync(metadata).ConfigureAwait(false);
        }

        public async Task Remove(Guid id)
        {
            await _sqliteCache.DeleteAsync<EventRaw>(id.ToString()).ConfigureAwait(false);
        }

        public async Task RemoveAll()
        {
            // Both deletes run at once with no order between metadata and events. If either fails,
            // the await throws.
            await Task.WhenAll(
                _sqliteCache.DeleteAllAsync<EventMetadataRaw>(),
                _sqliteCache.DeleteAllAsync<EventRaw>()).ConfigureAwait(false);
        }

    }
}
