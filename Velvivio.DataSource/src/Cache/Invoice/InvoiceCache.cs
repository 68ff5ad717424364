/*
 * Stores raw invoice rows and their metadata in the shared SQLite cache, and reads them back as
 * domain invoices through a builder the caller supplies. Writes are insert-or-replace, so a row
 * with an existing key overwrites it. Lookups, existence checks and deletes find a row by its Guid
 * in string form, so stored keys must match that format.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using System.Threading.Tasks;
using Velvivio.DataSource.Cache.SQLite;
using Velvivio.Model.Invoice;
using Velvivio.Model.Invoice.Raw;

namespace Velvivio.DataSource.Cache.Invoice
{
    public class InvoiceCache : IInvoiceCache
    {
        private readonly ISQLiteCache _sqliteCache;

        public InvoiceCache(ISQLiteCache sqliteCache)
        {
            _sqliteCache = sqliteCache;
        }


        public async Task Insert(InvoiceRaw invoice)
        {
            await _sqliteCache.InsertOrReplaceAsync(invoice)
                .ConfigureAwait(false);
        }


        public async Task Insert(IEnumerable<InvoiceRaw> invoices)
        {
            await _sqliteCache.InsertOrReplaceAllAsync(invoices)
                .ConfigureAwait(false);
        }


        /// <summary>
        /// The predicate runs in the SQLite query. The builder then converts each raw row on a
        /// thread-pool task, and ToList inside that task makes every conversion finish there
        /// instead of lazily after the method returns.
        /// </summary>
        public async Task<IList<IInvoice>> Select(Expression<Func<InvoiceRaw, bool>> predicateExpr, Func<InvoiceRaw, IInvoice> builder)
        {
            var invoices = await _sqliteCache.SelectAsync(predicateExpr)
                .ConfigureAwait(false);

            return await Task.Run(() => invoices.Select(builder).ToList())
                .ConfigureAwait(false);
        }


        public async Task<IInvoice> Get(Guid id, Func<InvoiceRaw, IInvoice> builder)
        {
            var invoice = await _sqliteCache.FindAsync<InvoiceRaw>(id.ToString())
                .ConfigureAwait(false);

            // A missing row gives null, and the builder is not called.
            return invoice == null ? null : builder(invoice);
        }


        public async Task<bool> IsExist(Guid id)
        {
            return (await _sqliteCache.FindAsync<InvoiceRaw>(id.ToString()).ConfigureAwait(false)) != null;
        }


        public async Task InsertMetadata(InvoiceMetadataRaw metadata)
        {
            await _sqliteCache.InsertOrReplaceAsync(metadata)
                .ConfigureAwait(false);
        }


        public async Task Remove(Guid id)
        {
            await _sqliteCache.DeleteAsync<InvoiceRaw>(id.ToString())
                .ConfigureAwait(false);
        }


        public async Task RemoveAll()
        {
            // Both deletes start at once and are awaited together, so no order is kept between
            // clearing metadata and clearing invoice rows.
            await Task.WhenAll(
                    _sqliteCache.DeleteAllAsync<InvoiceMetadataRaw>(),
                    _sqliteCache.DeleteAllAsync<InvoiceRaw>())
                .ConfigureAwait(false);
        }
    }
}
