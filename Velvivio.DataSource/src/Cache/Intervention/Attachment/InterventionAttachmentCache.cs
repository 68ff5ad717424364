/*
 * Stores intervention attachment rows and their metadata rows in the SQLite cache, and turns
 * stored rows into attachment info objects through builders the caller supplies. Writes use
 * insert-or-replace calls. Lookups and single deletes key a row by the Guid converted to a string.
 * Select filters in the store and maps the rows afterwards. Every member delegates to the
 * ISQLiteCache given at construction, and the class keeps no other state.
 */
using Velvivio.DataSource.Cache.SQLite;
using Velvivio.Model.Intervention.Attachment;
using Velvivio.Model.Intervention.Raw;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace Velvivio.DataSource.Cache.Intervention.Attachment
{
    public class InterventionAttachmentCache : IInterventionAttachmentCache
    {
        private readonly ISQLiteCache _sqliteCache;

        public InterventionAttachmentCache(ISQLiteCache sqliteCache) => _sqliteCache = sqliteCache;

        public async Task Insert(IEnumerable<InterventionAttachmentRaw> attachments) => await _sqliteCache.InsertOrReplaceAllAsync(attachments).ConfigureAwait(false);

        public async Task Insert(InterventionAttachmentRaw attachment) => await _sqliteCache.InsertOrReplaceAsync(attachment).ConfigureAwait(false);

        public async Task<IList<IInterventionAttachmentInfo>> Select(System.Linq.Expressions.Expression<Func<InterventionAttachmentRaw, bool>> predicateExpr, Func<InterventionAttachmentRaw, IInterventionAttachmentInfo> builder)
        {
            List<InterventionAttachmentRaw> attachments = await _sqliteCache.SelectAsync(predicateExpr).ConfigureAwait(false);

            // Mapping runs on a thread-pool thread through Task.Run, so a slow builder does not
            // run on the caller's thread. No matching rows give an empty list, not null.
            return await Task.Run(() => attachments.Select(builder).ToList()).ConfigureAwait(false);
        }

        public async Task<IInterventionAttachmentInfo?> Find(Guid id, Func<InterventionAttachmentRaw, IInterventionAttachmentInfo> builder)
        {
            InterventionAttachmentRaw? attachment = await _sqliteCache.FindAsync<InterventionAttachmentRaw>(id.ToString()).ConfigureAwait(false);

            // A missing row yields null, and the builder is not called.
            return attachment is null ? null : builder(attachment);
        }

        #region IMetadataCache
        public async Task InsertMetadata(InterventionAttachmentMetadataRaw metadata) => await _sqliteCache.InsertOrReplaceAsync(metadata).ConfigureAwait(false);
        #endregion

        #region IRemoveCache
        public async Task Remove(Guid id) => await _sqliteCache.DeleteAsync<InterventionAttachmentRaw>(id.ToString()).ConfigureAwait(false);

        /// <summary>
        /// Both tables are cleared concurrently. The task completes once both deletes finish, and
        /// it faults if either one fails.
        /// </summary>
        public async Task RemoveAll() => await Task.WhenAll(
            _sqliteCache.DeleteAllAsync<InterventionAttachmentMetadataRaw>(),
            _sqliteCache.DeleteAllAsync<InterventionAttachmentRaw>()).ConfigureAwait(false);
        #endregion
    }
}
