/*
 * Caches invoice line items and their metadata in SQLite and returns them as IInvoiceItem objects
 * built by a caller-supplied function. Select passes both the filter and the sort expression to
 * the store, so items arrive already ordered. Items can be removed singly by id, per invoice
 * through its InvoiceId, or all together with their metadata.
 */
using Velvivio.DataSource.Cache.SQLite;
using Velvivio.Model.Invoice.Item;
using Velvivio.Model.Invoice.Item.Raw;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace Velvivio.DataSource.Cache.Invoice
{
    public class InvoiceItemCache : IInvoiceItemCache
    {
        private readonly ISQLiteCache _sqliteCache;

        public InvoiceItemCache(ISQLiteCache sqliteCache) => _sqliteCache = sqliteCache;

        public async Task Insert(InvoiceItemRaw invoiceItem) => await _sqliteCache.InsertOrReplaceAsync(invoiceItem).ConfigureAwait(false);

        public async Task Insert(IEnumerable<InvoiceItemRaw> invoiceItems) => await _sqliteCache.InsertOrReplaceAllAsync(invoiceItems).ConfigureAwait(false);

        public async Task<IList<IInvoiceItem>> Select<TKey>(System.Linq.Expressions.Expression<Func<InvoiceItemRaw, bool>> predicateExpr, System.Linq.Expressions.Expression<Func<InvoiceItemRaw, TKey>> orderExpr, Func<InvoiceItemRaw, IInvoiceItem> builder)
        {
            // Ordering is done by the store before any mapping, and the filter and order
            // expressions both run there.
            List<InvoiceItemRaw> invoiceItems = await _sqliteCache.SelectAsync(predicateExpr, orderExpr, true).ConfigureAwait(false);

            // LINQ Select keeps the stored order, so the built list follows orderExpr. The builder
            // runs on a thread-pool thread through Task.Run.
            return await Task.Run(() => invoiceItems.Select(builder).ToList()).ConfigureAwait(false);
        }

        public async Task<IInvoiceItem?> Get(Guid id, Func<InvoiceItemRaw, IInvoiceItem> builder)
        {
            InvoiceItemRaw? invoiceItem = await _sqliteCache.FindAsync<InvoiceItemRaw>(id.ToString()).ConfigureAwait(false);

            // An unknown id returns null without calling the builder.
            return invoiceItem is null ? null : builder(invoiceItem);
        }

        #region IMetadataCache
        public async Task InsertMetadata(InvoiceItemMetadataRaw metadata) => await _sqliteCache.InsertOrReplaceAsync(metadata).ConfigureAwait(false);
        #endregion

        #region IRemoveCache
        public async Task Remove(Guid id) => await _sqliteCache.DeleteAsync<InvoiceItemRaw>(id.ToString()).ConfigureAwait(false);

        public async Task RemoveAll(Guid invoiceId)
        {
            // The Guid is turned into a string once because InvoiceId is stored as a string. Only
            // items of that invoice are deleted, and metadata rows are kept.
            string sInvoiceId = invoiceId.ToString();
            await _sqliteCache.DeleteRangeAsync<InvoiceItemRaw>(i => i.InvoiceId == sInvoiceId);
        }

        /// <summary>
        /// The metadata and item tables are cleared concurrently. The task ends when both deletes
        /// are done.
        /// </summary>
        public async Task RemoveAll() => await Task.WhenAll(_sqliteCache.DeleteAllAsync<InvoiceItemMetadataRaw>(), _sqliteCache.DeleteAllAsync<InvoiceItemRaw>()).ConfigureAwait(false);
        #endregion
    }
}
