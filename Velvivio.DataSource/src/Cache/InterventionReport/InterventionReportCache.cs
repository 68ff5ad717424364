/*
 * Caches intervention reports and their metadata in SQLite and builds report models from stored
 * rows with a caller-supplied builder. Reads are a filtered Select, a Get by id that returns null
 * when the report is absent, and an IsExist check. Writes insert one or many reports, and deletes
 * remove one report by id or clear both tables.
 */
using Velvivio.DataSource.Cache.SQLite;
using Velvivio.Model.InterventionReport;
using Velvivio.Model.InterventionReport.Raw;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using System.Threading.Tasks;

namespace Velvivio.DataSource.Cache.InterventionReport
{
    public class InterventionReportCache : IInterventionReportCache
    {
        private readonly ISQLiteCache _sqliteCache;

        public InterventionReportCache(ISQLiteCache sqliteCache)
        {
            _sqliteCache = sqliteCache;
        }

        public async Task Insert(InterventionReportRaw interventionReport)
        {
            await _sqliteCache.InsertOrReplaceAsync(interventionReport).ConfigureAwait(false);
        }
        public async Task Insert(IEnumerable<InterventionReportRaw> interventionReports)
        {
            await _sqliteCache.InsertOrReplaceAllAsync(interventionReports).ConfigureAwait(false);
        }

        public async Task<IList<IInterventionReport>> Select(
            Expression<Func<InterventionReportRaw, bool>> predicateExpr,
            Func<InterventionReportRaw, IInterventionReport> builder)
        {
            var interventionReports = await _sqliteCache
                .SelectAsync(predicateExpr)
                .ConfigureAwait(false);

            // The builder runs for each matching row on a thread-pool thread, and ToList forces
            // that work to finish before the await returns.
            return await Task.Run(() => interventionReports.Select(builder).ToList()).ConfigureAwait(false);
        }

        public async Task<IInterventionReport> Get(Guid id, Func<InterventionReportRaw, IInterventionReport> builder)
        {
            // The Guid is looked up in its default string form, the same form that Remove uses.
            var interventionReport = await _sqliteCache.FindAsync<InterventionReportRaw>(id.ToString()).ConfigureAwait(false);

            if (interventionReport is null) return null;

            return builder(interventionReport);
        }

        public async Task<bool> IsExist(Guid id)
        {
            // Existence is decided by loading the whole row and testing it against null.
            return await _sqliteCache.FindAsync<InterventionReportRaw>(id.ToString()).ConfigureAwait(false) != null;
        }

        public async Task InsertMetadata(InterventionReportMetadataRaw metadata)
        {
            await _sqliteCache.InsertOrReplaceAsync(metadata).ConfigureAwait(false);
        }

        public async Task Remove(Guid id)
        {
            await _sqliteCache.DeleteAsync<InterventionReportRaw>(id.ToString()).ConfigureAwait(false);
        }

        public async Task RemoveAll()
        {
            // Both deletes run concurrently with no order between them, and a failure in either
            // surfaces when the call is awaited.
            await Task.WhenAll(
                _sqliteCache.DeleteAllAsync<InterventionReportMetadataRaw>(),
                _sqliteCache.DeleteAllAsync<InterventionReportRaw>()).ConfigureAwait(false);
        }
    }
}
