/*
 * Updates the local catalog cache with every page of server changes since a given date. The
 * recursive InternalUpdateCache gathers the entries, an overall success flag and the latest
 * updated date. UpdateCache stores the entries and then advances the CacheServiceBase metadata,
 * but only if no page failed.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Velvivio.DataSource.Catalog;
using Velvivio.DataSource.Cache.Catalog;
using Velvivio.Model.Catalog.Raw;
using Velvivio.Service.Settings;
using Velvivio.Toolkit;

namespace Velvivio.Service.Cache.Catalog
{
    public class CatalogCacheService : CacheServiceBase<CatalogMetadataRaw>, ICatalogCacheService
    {
        private readonly ICatalogRequest _catalogRequest;

        private readonly ICatalogCache _catalogCache;

        public CatalogCacheService(ICatalogRequest catalogRequest,
                                   ICatalogCache catalogCache,
                                   ISettingsService settingsService)
            : base(catalogCache, settingsService)
        {
            _catalogRequest = catalogRequest;
            _catalogCache = catalogCache;
        }

        protected override async Task<bool> UpdateCache(Uri serverUri, DateTime fromDate)
        {
            var (status, latestUpdatedDate, newData) = await InternalUpdateCache(serverUri, 1, fromDate);
            // Insertion happens whatever the status, so entries from pages read before a failed
            // page are still stored.
            await _catalogCache.Insert(newData);

            // Skipping the metadata update on failure leaves the previous latest updated date in
            // place.
            if (status)
            {
                await UpdateMetadataCache(latestUpdatedDate);
            }

            return status;
        }

        /// <summary>
        /// The success flag is the AND of all pages. The date comes from the deepest page reached,
        /// and entries are concatenated in page order. For example, with TotalPages 2, the result
        /// is (true, date from page 2, page 1 entries then page 2 entries).
        /// </summary>
        private async Task<(bool, string, IEnumerable<CatalogRaw>)> InternalUpdateCache(Uri serverUri, int page, DateTime fromDate)
        {
            var catalogRequestAsync = await _catalogRequest.Get(serverUri, page, fromDate);
            if (catalogRequestAsync.IsLeft)
            {
                return (false, string.Empty, Enumerable.Empty<CatalogRaw>());
            }

            var paginate = catalogRequestAsync.R;
            var dataTmp = (true, paginate.LatestUpdatedDate, paginate.Entries.AsEnumerable());

            // When TotalPages is 0 or 1, only page 1 is fetched.
            if (page < paginate.TotalPages)
            {
                var dataNext = await InternalUpdateCache(serverUri, page + 1, fromDate);
                return (dataNext.Item1 && dataTmp.Item1, dataNext.Item2, dataTmp.Item3.Concat(dataNext.Item3));
            }

            return dataTmp;
        }
    }
}
