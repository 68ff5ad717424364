/*
 * Caches invoice attachment rows and their metadata in SQLite, and maps rows to attachment info
 * objects through synchronous builders the caller supplies. Attachments can be removed singly by
 * id, all at once, or per invoice. The per-invoice delete matches the InvoiceId column against the
 * invoice Guid in string form.
 */
using Velvivio.DataSource.Cache.SQLite;
using Velvivio.Model.Invoice.Attachment;
using Velvivio.Model.Invoice.Attachment.Raw;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace Velvivio.DataSource.Cache.Invoice.Attachment
{
    public class InvoiceAttachmentCache : IInvoiceAttachmentCache
    {
        private readonly ISQLiteCache _sqliteCache;

        public InvoiceAttachmentCache(ISQLiteCache sqliteCache) => _sqliteCache = sqliteCache;

        public async Task Insert(IEnumerable<InvoiceAttachmentRaw> attachments) => await _sqliteCache.InsertOrReplaceAllAsync(attachments).ConfigureAwait(false);

        public async Task Insert(InvoiceAttachmentRaw attachment) => await _sqliteCache.InsertOrReplaceAsync(attachment).ConfigureAwait(false);

        public async Task<IList<IInvoiceAttachmentInfo>> Select(System.Linq.Expressions.Expression<Func<InvoiceAttachmentRaw, bool>> predicateExpr, Func<InvoiceAttachmentRaw, IInvoiceAttachmentInfo> builder)
        {
            List<InvoiceAttachmentRaw> attachments = await _sqliteCache.SelectAsync(predicateExpr).ConfigureAwait(false);

            // Mapping runs on a thread-pool thread through Task.Run. An empty selection gives an
            // empty list.
            return await Task.Run(() => attachments.Select(builder).ToList()).ConfigureAwait(false);
        }

        public async Task<IInvoiceAttachmentInfo> Find(Guid id, Func<InvoiceAttachmentRaw, IInvoiceAttachmentInfo> builder)
        {
            InvoiceAttachmentRaw? attachment = await _sqliteCache.FindAsync<InvoiceAttachmentRaw>(id.ToString()).ConfigureAwait(false);

            // A missing row yields null, and the builder is not called.
            return attachment is null ? null : builder(attachment);
        }

        #region IMetadataCache
        public async Task InsertMetadata(InvoiceAttachmentMetadataRaw metadata) => await _sqliteCache.InsertOrReplaceAsync(metadata).ConfigureAwait(false);
        #endregion

        #region IRemoveCache
        public async Task Remove(Guid id) => await _sqliteCache.DeleteAsync<InvoiceAttachmentRaw>(id.ToString()).ConfigureAwait(false);

        public async Task RemoveAll(Guid invoiceId)
        {
            // InvoiceId is stored as a string, so the Guid is converted once into a local. The
            // delete predicate compares against that local.
            string sInvoiceId = invoiceId.ToString();
            // Only attachment rows of this invoice are deleted, and metadata rows stay in place.
            await _sqliteCache.DeleteRangeAsync<InvoiceAttachmentRaw>(a => a.InvoiceId == sInvoiceId);
        }

        /// <summary>
        /// Both tables are cleared concurrently. The call completes when both deletes finish.
        /// </summary>
        public async Task RemoveAll() => await Task.WhenAll(
            _sqliteCache.DeleteAllAsync<InvoiceAttachmentMetadataRaw>(),
            _sqliteCache.DeleteAllAsync<InvoiceAttachmentRaw>()).ConfigureAwait(false);
        #endregion
    }
}
