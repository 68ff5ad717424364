/*
 * Pulls invoice attachments changed since a given date from the server into the local cache.
 * UpdateCache starts the page walk at page 1. InternalUpdateCache fetches the pages recursively
 * and folds them into one tuple of success flag, latest update date and entries, which UpdateCache
 * converts with ToRaw and inserts. The sync date is stored through the inherited metadata step
 * only when every page succeeded.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using Velvivio.DataSource.Cache.Invoice.Attachment;
using Velvivio.DataSource.Invoice.Attachment;
using Velvivio.Model.Invoice.Attachment.Raw;
using Velvivio.Service.Settings;
using Velvivio.Toolkit;

namespace Velvivio.Service.Cache.Invoice.Attachment
{
    public class InvoiceAttachmentCacheService : CacheServiceBase<InvoiceAttachmentMetadataRaw>, IInvoiceAttachmentCacheService
    {
        private readonly IInvoiceAttachmentRequest _attachmentRequest;
        private readonly IInvoiceAttachmentCache _attachmentCache;

        public InvoiceAttachmentCacheService(
            IInvoiceAttachmentRequest attachmentRequest, 
            IInvoiceAttachmentCache attachmentCache,
            ISettingsService settingsService)
            : base(attachmentCache, settingsService)
        {
            _attachmentRequest = attachmentRequest;
            _attachmentCache = attachmentCache;
        }

        protected override async Task<bool> UpdateCache(Uri serverUri, DateTime fromDate)
        {
            var result = await InternalUpdateCache(serverUri, 1, fromDate);
            
            // This insert runs even when a page failed. A failure on page 1 inserts an empty
            // sequence, and a failure on a later page still inserts the pages fetched before it.
            await _attachmentCache.Insert(result.Item3.Select(a => a.ToRaw()));

            if(result.Item1)
                await UpdateMetadataCache(result.Item2);

            return result.Item1;
        }

        private async Task<Tuple<bool, string, System.Collections.Generic.IEnumerable<Model.Invoice.Attachment.Json.InvoiceAttachmentJson>>> InternalUpdateCache(Uri serverUri, int page, DateTime fromDate)
        {
            var result = await _attachmentRequest.Get(serverUri, page, fromDate);

            if(result.IsLeft)
                return Tuple.Create(false, string.Empty, Enumerable.Empty<Model.Invoice.Attachment.Json.InvoiceAttachmentJson>());
            
            var data = result.R;

            var dataTmp = Tuple.Create(true, data.LatestUpdatedDate, data.Entries.AsEnumerable());
            
            // Recursion depth equals TotalPages. With 3 pages, the result carries page 3's
            // LatestUpdatedDate and the entries of pages 1, 2 and 3 in that order.
            if(page < data.TotalPages)
            {
                var nextData = await InternalUpdateCache(serverUri, page + 1, fromDate);
                return Tuple.Create(nextData.Item1 && dataTmp.Item1, nextData.Item2, dataTmp.Item3.Concat(nextData.Item3));
            }

            return dataTmp;
        }
    }
}
