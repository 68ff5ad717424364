/*
 * Caches interventions and their metadata in SQLite and returns them as built IIntervention
 * objects, sorted and optionally paged in memory. The two Select overloads share one pipeline: one
 * filters intervention rows and the other filters appointment rows. Each row is mapped by an async
 * builder that may return null to drop it. Paging happens after building and sorting, so every
 * matching row is loaded and built even when only one page is requested. The returned flag tells
 * whether the page reaches the end of the built set.
 */
using Velvivio.DataSource.Cache.SQLite;
using Velvivio.Model.Appointment.Raw;
using Velvivio.Model.Intervention;
using Velvivio.Model.Intervention.Raw;
using Velvivio.Toolkit;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace Velvivio.DataSource.Cache.Intervention
{
    public class InterventionCache : IInterventionCache
    {
        private readonly ISQLiteCache _sqliteCache;

        public InterventionCache(ISQLiteCache sqliteCache) => _sqliteCache = sqliteCache;

        public async Task Insert(InterventionRaw intervention) => await _sqliteCache.InsertOrReplaceAsync(intervention).ConfigureAwait(false);

        public async Task Insert(IEnumerable<InterventionRaw> interventions) => await _sqliteCache.InsertOrReplaceAllAsync(interventions).ConfigureAwait(false);

        /// <summary>
        /// When range.IsRight holds, range.R.Item1 is the number of sorted items skipped and Item2
        /// the number taken. Otherwise the whole sorted set is returned.
        /// </summary>
        public async Task<Tuple<bool, IList<IIntervention>>?> Select<TKey>(System.Linq.Expressions.Expression<Func<InterventionRaw, bool>> predicateExpr, Func<IIntervention, TKey> order, Func<InterventionRaw, Task<IIntervention?>> builder, IRight<Tuple<int, int>> range)
        {
            // All builders run concurrently, and null results are dropped. The array is already
            // materialised, so the Count below re-filters it without calling the builders again.
            IEnumerable<IIntervention> interventions = (await Task.WhenAll(
            (await _sqliteCache.SelectAsync(predicateExpr).ConfigureAwait(false))
                .Select(builder)).ConfigureAwait(false))
                .Where(i => i is not null);

            if (range.IsRight)
            {
                List<IIntervention> buffer = interventions.OrderBy(order).Skip(range.R.Item1).Take(range.R.Item2).ToList();

                // The flag is true when no built item lies past this page. With 25 items, skip 20
                // and take 10 return 5 items, and 25 <= 30 is true. Skip 10 and take 10 return 10
                // items, and 25 <= 20 is false.
                return Tuple.Create(interventions.Count() <= range.R.Item1 + range.R.Item2, (IList<IIntervention>)buffer);
            }

            // Without a range, the full sorted list is returned and the flag is always true.
            List<IIntervention> interventionsBuffer = interventions.OrderBy(order).ToList();

            return Tuple.Create(true, (IList<IIntervention>)interventionsBuffer);
        }

        /// <summary>
        /// Same pipeline as the overload above, but it selects appointment rows and the builder
        /// maps each one to an intervention or to null.
        /// </summary>
        public async Task<Tuple<bool, IList<IIntervention>>?> Select<TKey>(System.Linq.Expressions.Expression<Func<AppointmentRaw, bool>> predicateExpr, Func<IIntervention, TKey> order, Func<AppointmentRaw, Task<IIntervention?>> builder, IRight<Tuple<int, int>> range)
        {
            IEnumerable<IIntervention> interventions = (await Task.WhenAll(
                (await _sqliteCache.SelectAsync(predicateExpr).ConfigureAwait(false))
                .Select(builder)).ConfigureAwait(false))
                .Where(i => i is not null);

            if (range.IsRight)
            {
                List<IIntervention> buffer = interventions.OrderBy(order).Skip(range.R.Item1).Take(range.R.Item2).ToList();

                return Tuple.Create(interventions.Count() <= range.R.Item1 + range.R.Item2, (IList<IIntervention>)buffer);
            }

            List<IIntervention> interventionsBuffer = interventions.OrderBy(order).ToList();

            return Tuple.Create(true, (IList<IIntervention>)interventionsBuffer);
        }

        /// <summary>
        /// A missing row returns null without calling the builder. The builder may also return null
        /// for a row that does exist.
        /// </summary>
        public async Task<IIntervention?> Get(Guid id, Func<InterventionRaw, Task<IIntervention?>> builder)
        {
            InterventionRaw? intervention = await _sqliteCache.FindAsync<InterventionRaw>(id.ToString()).ConfigureAwait(false);

            if (intervention is null)
            {
                return null;
            }

            return await builder(intervention).ConfigureAwait(false);
        }

        /// <summary>
        /// Counts stored intervention rows, including any that a builder would drop, so this can
        /// exceed the number of items Select returns.
        /// </summary>
        public async Task<int> Count() => await _sqliteCache.CountAsync<InterventionRaw>().ConfigureAwait(false);

        #region IMetadataCache
        public async Task InsertMetadata(InterventionMetadataRaw metadata) => await _sqliteCache.InsertOrReplaceAsync(metadata).ConfigureAwait(false);
        #endregion

        #region IRemoveCache
        /// <summary>
        /// The metadata and intervention tables are cleared concurrently, and the task waits for
        /// both.
        /// </summary>
        public async Task RemoveAll() => await Task.WhenAll(_sqliteCache.DeleteAllAsync<InterventionMetadataRaw>(),
                                                            _sqliteCache.DeleteAllAsync<InterventionRaw>()
        ).ConfigureAwait(false);
        #endregion
    }
}
