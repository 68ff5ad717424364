/*
 * Caches intervention report items and their metadata in SQLite and builds item models from them
 * with a caller-supplied builder. Items are read by id through Get, or as a filtered and ordered
 * list through Select. Deletes work on one item, on every item whose InterventionReportId matches
 * a given report, or on both tables at once.
 */
using Velvivio.DataSource.Cache.SQLite;
using Velvivio.Model.InterventionReport.Item;
using Velvivio.Model.InterventionReport.Item.Raw;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using System.Threading.Tasks;

namespace Velvivio.DataSource.Cache.InterventionReport
{
    public class InterventionReportItemCache : IInterventionReportItemCache
    {
        private readonly ISQLiteCache _sqliteCache;

        public InterventionReportItemCache(ISQLiteCache sqliteCache)
        {
            _sqliteCache = sqliteCache;
        }

        public async Task Insert(InterventionReportItemRaw interventionReportItem)
        {
            await _sqliteCache.InsertOrReplaceAsync(interventionReportItem).ConfigureAwait(false);
        }

        public async Task Insert(IEnumerable<InterventionReportItemRaw> interventionReportItems)
        {
            await _sqliteCache.InsertOrReplaceAllAsync(interventionReportItems).ConfigureAwait(false);
        }

        public async Task<IInterventionReportItem> Get(
            Guid id, Func<InterventionReportItemRaw, IInterventionReportItem> builder)
        {
            // Returns null without calling the builder when no row has this id's string form.
            var report = await _sqliteCache.FindAsync<InterventionReportItemRaw>(id.ToString()).ConfigureAwait(false);

            if (report is null) return null;

            return builder(report);
        }

        public async Task<IList<IInterventionReportItem>> Select<TKey>(
            Expression<Func<InterventionReportItemRaw, bool>> predicateExpr,
            Expression<Func<InterventionReportItemRaw, TKey>> orderExpr,
            Func<InterventionReportItemRaw, IInterventionReportItem> builder)
        {
            // The filter and the ordering key both go to SelectAsync along with a true flag, and
            // the builder keeps the order of the rows returned.
            var interventionReportItems = await _sqliteCache
                .SelectAsync(predicateExpr, orderExpr, true)
                .ConfigureAwait(false);

            return await Task.Run(() => interventionReportItems.Select(builder).ToList()).ConfigureAwait(false);
        }

        public async Task InsertMetadata(InterventionReportItemMetadataRaw metadata)
        {
            await _sqliteCache.InsertOrReplaceAsync(metadata).ConfigureAwait(false);
        }

        public async Task Remove(Guid id)
        {
            await _sqliteCache.DeleteAsync<InterventionReportItemRaw>(id.ToString()).ConfigureAwait(false);
        }

        public async Task RemoveAll(Guid interventionReportId)
        {
            // The report id becomes a string first because InterventionReportId is compared as a
            // string, so the predicate uses this captured value.
            var sInterventionReportId = interventionReportId.ToString();

            await _sqliteCache.DeleteRangeAsync<InterventionReportItemRaw>(
                i => i.InterventionReportId == sInterventionReportId);
        }

        public async Task RemoveAll()
        {
            // Metadata and items are cleared concurrently, and unlike the overload above, no
            // report filter applies.
            await Task.WhenAll(
                _sqliteCache.DeleteAllAsync<InterventionReportItemMetadataRaw>(),
                _sqliteCache.DeleteAllAsync<InterventionReportItemRaw>()).ConfigureAwait(false);
        }
    }
}
