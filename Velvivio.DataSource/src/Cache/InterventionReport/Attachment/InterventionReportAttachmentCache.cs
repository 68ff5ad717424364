/*
 * Caches intervention report attachment records and their metadata in SQLite and turns them into
 * attachment info models with a caller-supplied builder. Reads are either a filtered Select or a
 * Find by id. Deletes work on one attachment, on all attachments of one intervention report, or on
 * both tables at once. Ids are kept as strings, so every key lookup first converts its Guid with
 * ToString.
 */
using Velvivio.DataSource.Cache.SQLite;
using Velvivio.Model.InterventionReport.Attachment;
using Velvivio.Model.InterventionReport.Raw;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using System.Threading.Tasks;

namespace Velvivio.DataSource.Cache.InterventionReport.Attachment
{
    public class InterventionReportAttachmentCache : IInterventionReportAttachmentCache
    {
        private readonly ISQLiteCache _sqliteCache;

        public InterventionReportAttachmentCache(ISQLiteCache sqliteCache)
        {
            _sqliteCache = sqliteCache;
        }

        public async Task Insert(IEnumerable<InterventionReportAttachmentRaw> attachments)
        {
            await _sqliteCache.InsertOrReplaceAllAsync(attachments).ConfigureAwait(false);
        }

        public async Task Insert(InterventionReportAttachmentRaw attachment)
        {
            await _sqliteCache.InsertOrReplaceAsync(attachment).ConfigureAwait(false);
        }

        public async Task<IList<IInterventionReportAttachmentInfo>> Select(
            Expression<Func<InterventionReportAttachmentRaw, bool>> predicateExpr,
            Func<InterventionReportAttachmentRaw, IInterventionReportAttachmentInfo> builder)
        {
            var attachments = await _sqliteCache.SelectAsync(predicateExpr).ConfigureAwait(false);

            return await Task.Run(() => attachments.Select(builder).ToList()).ConfigureAwait(false);
        }

        public async Task<IInterventionReportAttachmentInfo> Find(
            Guid id, Func<InterventionReportAttachmentRaw, IInterventionReportAttachmentInfo> builder)
        {
            // Keys are matched against the Guid's default hyphenated string form, so stored ids
            // must use that same format.
            var attachment = await _sqliteCache.FindAsync<InterventionReportAttachmentRaw>(id.ToString())
                .ConfigureAwait(false);

            // A missing attachment yields null, and the builder is not called.
            if (attachment is null) return null;

            return builder(attachment);
        }

        public async Task InsertMetadata(InterventionReportAttachmentMetadataRaw metadata)
        {
            await _sqliteCache.InsertOrReplaceAsync(metadata).ConfigureAwait(false);
        }

        public async Task Remove(Guid id)
        {
            await _sqliteCache.DeleteAsync<InterventionReportAttachmentRaw>(id.ToString()).ConfigureAwait(false);
        }

        public async Task RemoveAll(Guid interventionReportId)
        {
            // Converting the id before building the lambda lets the predicate compare the string
            // column with a captured string value instead of calling ToString inside the
            // expression.
            var sInterventionReportId = interventionReportId.ToString();
            await _sqliteCache.DeleteRangeAsync<InterventionReportAttachmentRaw>(
                a => a.InterventionReportId == sInterventionReportId);
        }

        public async Task RemoveAll()
        {
            // Metadata and attachment tables are cleared concurrently, and this overload ignores
            // which report each row belongs to.
            await Task.WhenAll(
                _sqliteCache.DeleteAllAsync<InterventionReportAttachmentMetadataRaw>(),
                _sqliteCache.DeleteAllAsync<InterventionReportAttachmentRaw>()).ConfigureAwait(false);
        }
    }
}
