/*
 * Wraps the shared SQLite cache for appointment rows and their metadata. Inserts and metadata
 * writes go straight to the cache. Reads fetch raw rows and turn each one into a model through a
 * builder the caller supplies. Clearing removes metadata and appointment rows together. The class
 * keeps no state besides the injected cache, so every call reaches the store, and each await uses
 * ConfigureAwait(false) so the continuations don't need the caller's context.
 */
using Velvivio.DataSource.Cache.SQLite;
using Velvivio.Model.Appointment;
using Velvivio.Model.Appointment.Raw;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using System.Threading.Tasks;
using Velvivio.Model.Appointment.Calendar;

namespace Velvivio.DataSource.Cache.Appointment
{
    public class AppointmentCache : IAppointmentCache
    {
        readonly ISQLiteCache _sqliteCache;
        public AppointmentCache(ISQLiteCache sqliteCache)
        {
            this._sqliteCache = sqliteCache;
        }
        
        public async Task Insert(AppointmentRaw appointment)
        {
            await this._sqliteCache.InsertOrReplaceAsync(appointment)
                .ConfigureAwait(false);
        }

        public async Task Insert(IEnumerable<AppointmentRaw> appointments)
        {
            await this._sqliteCache.InsertOrReplaceAllAsync(appointments)
                .ConfigureAwait(false);
        }

        public async Task<IList<CalendarInterventionAppointment>> Select(
            Expression<Func<AppointmentRaw, bool>> predicateExpr,
            Func<AppointmentRaw, Task<CalendarInterventionAppointment>> builder)
        {
            var appointments = await this._sqliteCache.SelectAsync(predicateExpr)
                .ConfigureAwait(false);

            // All builder tasks start before any is awaited, and they finish together. WhenAll
            // keeps them in the order the rows were fetched, and null results are then dropped.
            // For example, three rows whose builder yields null for one give a list of two, and no
            // rows give an empty list.
            return (await Task.WhenAll(
                    appointments
                        .Select(builder))
                    .ConfigureAwait(false))
                .Where(a => a is not null)
                .ToList();
        }
        
        public async Task<IList<IAppointment>> Select<TKey>(
        Expression<Func<AppointmentRaw, bool>> predicateExpr,
        Expression<Func<AppointmentRaw, TKey>> orderExpr,
        Func<AppointmentRaw, IAppointment> builder)
        {
            var appointments = await this._sqliteCache.SelectAsync(predicateExpr, orderExpr, true)
                .ConfigureAwait(false);

            // ToList runs inside Task.Run, so the synchronous builder does its work on the thread
            // pool. A deferred query would instead run the builder later, on whichever thread
            // enumerates the result.
            return await Task.Run(() =>
                appointments
                    .Select(builder)
                    .ToList())
                .ConfigureAwait(false);
        }

        public async Task<IList<IAppointment>> Find(
            IEnumerable<string> ids,
            Func<AppointmentRaw, IAppointment> builder)
        {
            // Rows are looked up by their string ids. The returned list follows whatever rows the
            // cache yields, each mapped once by the builder.
            var appointments = await this._sqliteCache.FindAsync<AppointmentRaw>(ids)
                .ConfigureAwait(false);

            return await Task.Run(() =>
                appointments
                    .Select(builder)
                    .ToList())
                .ConfigureAwait(false);
        }

        public async Task InsertMetadata(AppointmentMetadataRaw metadata)
        {
            await this._sqliteCache.InsertOrReplaceAsync(metadata)
                .ConfigureAwait(false);
        }
        
        public async Task Remove(Guid id)
        {
            // The key is the Guid's default hyphenated string, so stored ids must use that same
            // text form to match.
            await this._sqliteCache.DeleteAsync<AppointmentRaw>(id.ToString())
                .ConfigureAwait(false);
        }

        public async Task RemoveAll()
        {
            // Both deletes are started before either is awaited, so they run at the same time with
            // no order between them. The returned task faults if either delete fails.
            await Task.WhenAll(
                this._sqliteCache.DeleteAllAsync<AppointmentMetadataRaw>(),
                this._sqliteCache.DeleteAllAsync<AppointmentRaw>()
            ).ConfigureAwait(false);
        }
    }
}
