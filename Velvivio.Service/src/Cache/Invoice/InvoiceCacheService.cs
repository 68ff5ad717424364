/*
 * Two near-identical services sync invoices and invoice items from the server into local caches.
 * Each UpdateCache walks the paged API from page 1 through InternalUpdateCache, inserts whatever
 * entries came back, and stores the returned latest update date through the inherited metadata
 * step only if no page failed. Invoices are inserted as fetched, while invoice items are converted
 * with ToRaw first.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using Velvivio.DataSource.Cache.Invoice;
using Velvivio.DataSource.Invoice;
using Velvivio.Model.Invoice.Raw;
using Velvivio.Service.Settings;
using Velvivio.Toolkit;

namespace Velvivio.Service.Cache.Invoice
{
    public class InvoiceCacheService : CacheServiceBase<InvoiceMetadataRaw>, IInvoiceCacheService
    {
        private readonly IInvoiceRequest _invoiceRequest;
        private readonly IInvoiceCache _invoiceCache;

        public InvoiceCacheService(
            IInvoiceRequest invoiceRequest, 
            IInvoiceCache invoiceCache,
            ISettingsService settingsService)
            : base(invoiceCache, settingsService)
        {
            _invoiceRequest = invoiceRequest;
            _invoiceCache = invoiceCache;
        }

        protected override async Task<bool> UpdateCache(Uri serverUri, DateTime fromDate)
        {
            var result = await InternalUpdateCache(serverUri, 1, fromDate);

            // An empty sequence is inserted when the first request fails, and entries from earlier
            // pages are still inserted when a later page fails.
            await _invoiceCache.Insert(result.Item3);

            if(result.Item1)
                await UpdateMetadataCache(result.Item2);

            return result.Item1;
        }

        /// <summary>
        /// Fetches one page and recurses while page &lt; TotalPages, so one request is made per
        /// page and the results are combined on the way back. A failed page returns false with an
        /// empty date and no entries, which ends the walk at that page.
        /// </summary>
        private async Task<Tuple<bool, string, System.Collections.Generic.IEnumerable<InvoiceRaw>>> InternalUpdateCache(Uri serverUri, int page, DateTime fromDate)
        {
            var result = await _invoiceRequest.Get(serverUri, page, fromDate);

            if(result.IsLeft)
                return Tuple.Create(false, string.Empty, Enumerable.Empty<InvoiceRaw>());
            
            var data = result.R;

            var dataTmp = Tuple.Create(true, data.LatestUpdatedDate, data.Entries.AsEnumerable());
            
            if(page < data.TotalPages)
            {
                var nextData = await InternalUpdateCache(serverUri, page + 1, fromDate);
                // The date comes from the deepest page reached, and entries keep page order
                // through a deferred Concat that only runs when the sequence is enumerated.
                return Tuple.Create(nextData.Item1 && dataTmp.Item1, nextData.Item2, dataTmp.Item3.Concat(nextData.Item3));
            }

            return dataTmp;
        }
    }
    
    public class InvoiceItemCacheService : CacheServiceBase<Model.Invoice.Item.Raw.InvoiceItemMetadataRaw>, IInvoiceItemCacheService
    {
        private readonly IInvoiceItemRequest _invoiceItemRequest;
        private readonly DataSource.Cache.Invoice.IInvoiceItemCache _invoiceItemCache;

        public InvoiceItemCacheService(
            IInvoiceItemRequest invoiceItemRequest, 
            DataSource.Cache.Invoice.IInvoiceItemCache invoiceItemCache,
            ISettingsService settingsService)
            : base(invoiceItemCache, settingsService)
        {
            _invoiceItemRequest = invoiceItemRequest;
            _invoiceItemCache = invoiceItemCache;
        }

        protected override async Task<bool> UpdateCache(Uri serverUri, DateTime fromDate)
        {
            var result = await InternalUpdateCache(serverUri, 1, fromDate);
            
            // Select is deferred as well, so ToRaw runs per item as the combined sequence is
            // enumerated.
            await _invoiceItemCache.Insert(result.Item3.Select(ir => ir.ToRaw()));

            if(result.Item1)
                await UpdateMetadataCache(result.Item2);

            return result.Item1;
        }

        private async Task<Tuple<bool, string, System.Collections.Generic.IEnumerable<Model.Invoice.Item.Json.InvoiceItemJson>>> InternalUpdateCache(Uri serverUri, int page, DateTime fromDate)
        {
            var result = await _invoiceItemRequest.Get(serverUri, page, fromDate);

            if(result.IsLeft)
                return Tuple.Create(false, string.Empty, Enumerable.Empty<Model.Invoice.Item.Json.InvoiceItemJson>());
            
            var data = result.R;

            // The flag starts true, and because it is ANDed with the next page's flag, a failure
            // on any later page makes the whole result false.
            var dataTmp = Tuple.Create(true, data.LatestUpdatedDate, data.Entries.AsEnumerable());
            
            if(page < data.TotalPages)
            {
                var nextData = await InternalUpdateCache(serverUri, page + 1, fromDate);
                return Tuple.Create(nextData.Item1 && dataTmp.Item1, nextData.Item2, dataTmp.Item3.Concat(nextData.Item3));
            }

            return dataTmp;
        }
    }
}
