/*
 * Syncs labor prices changed since a date from the server into the local cache, walking the paged
 * API recursively from page 1 and concatenating every page's entries. Before insertion each entry
 * gets its search fields filled. The latest update date is stored through the inherited metadata
 * step only when all pages succeeded.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using Velvivio.DataSource.Cache.LaborPrice;
using Velvivio.DataSource.LaborPrice;
using Velvivio.Model.LaborPrice.Raw;
using Velvivio.Service.Settings;
using Velvivio.Toolkit;
using MoreLinq.Extensions;

namespace Velvivio.Service.Cache.LaborPrice
{
    public class LaborPriceCacheService : CacheServiceBase<LaborPriceMetadataRaw>, ILaborPriceCacheService
    {
        private readonly ILaborPriceRequest _laborPriceRequest;
        private readonly ILaborPriceCache _laborPriceCache;

        public LaborPriceCacheService(
            ILaborPriceRequest laborPriceRequest, 
            ILaborPriceCache laborPriceCache,
            ISettingsService settingsService)
            : base(laborPriceCache, settingsService)
        {
            _laborPriceRequest = laborPriceRequest;
            _laborPriceCache = laborPriceCache;
        }

        protected override async Task<bool> UpdateCache(Uri serverUri, DateTime fromDate)
        {
            var result = await InternalUpdateCache(serverUri, 1, fromDate);

            // Data generator for search purpose
            result.Item3.ForEach(lp => lp.UpdateSearchFields());

            // Entries are inserted even after a failed page. When the first page fails, the
            // sequence is empty, so neither UpdateSearchFields nor the insert has anything to
            // process.
            await _laborPriceCache.Insert(result.Item3);

            if(result.Item1)
                await UpdateMetadataCache(result.Item2);

            return result.Item1;
        }

        private async Task<Tuple<bool, string, System.Collections.Generic.IEnumerable<LaborPriceRaw>>> InternalUpdateCache(Uri serverUri, int page, DateTime fromDate)
        {
            var result = await _laborPriceRequest.Get(serverUri, page, fromDate);

            if(result.IsLeft)
                return Tuple.Create(false, string.Empty, Enumerable.Empty<LaborPriceRaw>());
            
            var data = result.R;

            var dataTmp = Tuple.Create(true, data.LatestUpdatedDate, data.Entries.AsEnumerable());
            
            // Each extra page adds one recursion level. The result keeps the last page's
            // LatestUpdatedDate and is false if any page from here on fails.
            if(page < data.TotalPages)
            {
                var nextData = await InternalUpdateCache(serverUri, page + 1, fromDate);
                return Tuple.Create(nextData.Item1 && dataTmp.Item1, nextData.Item2, dataTmp.Item3.Concat(nextData.Item3));
            }

            return dataTmp;
        }
    }
}
