/*
 * Fetches the travel packages changed since a given date from the server, page by page. It
 * refreshes each package's search fields and inserts them all into the local cache. The server's
 * latest update time becomes the metadata only when every page was fetched.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Velvivio.DataSource.Cache.Travel;
using Velvivio.DataSource.Travel;
using Velvivio.Model.Travel.Raw;
using Velvivio.Service.Settings;
using Velvivio.Toolkit;
using MoreLinq.Extensions;

namespace Velvivio.Service.Cache.Travel
{
    public class TravelPackageCacheService : CacheServiceBase<TravelPackageMetadataRaw>, ITravelPackageCacheService
    {
        private readonly ITravelPackageRequest _travelPackageRequest;

        private readonly ITravelPackageCache _travelPackageCache;

        public TravelPackageCacheService(ITravelPackageRequest travelPackageRequest,
                                         ITravelPackageCache travelPackageCache,
                                         ISettingsService settingsService) : base(travelPackageCache, settingsService)
        {
            _travelPackageRequest = travelPackageRequest;
            _travelPackageCache   = travelPackageCache;
        }

        /// <summary>
        /// Packages from pages fetched before a failure are still inserted; the metadata is updated
        /// only when the success flag from every page is true.
        /// </summary>
        protected override async Task<bool> UpdateCache(Uri serverUri, DateTime fromDate)
        {
            var result = await InternalUpdateCache(serverUri, 1, fromDate);
            result.Item3.ForEach(tp => tp.UpdateSearchFields());
            await _travelPackageCache.Insert(result.Item3);

            if (result.Item1)
            {
                await UpdateMetadataCache(result.Item2);
            }

            return result.Item1;
        }

        /// <summary>
        /// Recurses while page is below TotalPages. With TotalPages 2, page 1 fetches page 2, the
        /// entries are joined as page 1 then page 2, and the timestamp is taken from page 2. A
        /// failed page yields false, no entries and an empty string, which ends the chain there.
        /// </summary>
        private async Task<Tuple<bool, string, IEnumerable<TravelPackageRaw>>> InternalUpdateCache(Uri serverUri, int page, DateTime fromDate)
        {
            var dataAwait = await _travelPackageRequest.Get(serverUri, page, fromDate);
            if (dataAwait.IsLeft)
            {
                return Tuple.Create(false, string.Empty, Enumerable.Empty<TravelPackageRaw>());
            }

            var data = dataAwait.R;
            var dataTmp = Tuple.Create(true, data.LatestUpdatedDate, data.Entries.AsEnumerable());

            if (page < data.TotalPages)
            {
                var contd = await InternalUpdateCache(serverUri, page + 1, fromDate);
                return Tuple.Create(contd.Item1 && dataTmp.Item1, contd.Item2, dataTmp.Item3.Concat(contd.Item3));
            }

            return dataTmp;
        }
    }
}
