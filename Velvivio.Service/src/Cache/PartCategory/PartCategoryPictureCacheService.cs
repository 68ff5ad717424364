/*
 * Fetches part category picture info changed since a date, through GetCategoryPictures, and stores
 * it in the part category picture cache. UpdateCache begins at page 1. InternalUpdateCache
 * recurses through the later pages and returns a success flag, the last page's latest update date
 * and all entries in page order. The metadata date is stored only after a fully successful run.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Velvivio.DataSource.Cache.PartCategory;
using Velvivio.DataSource.Catalog;
using Velvivio.Model;
using Velvivio.Model.Catalog.Raw;
using Velvivio.Service.Settings;

namespace Velvivio.Service.Cache.PartCategory
{
    public class PartCategoryPictureCacheService : CacheServiceBase<PartCategoryPictureInfoMetadataRaw>, IPartCategoryPictureCacheService
    {
        private readonly ICatalogPicturesRequest _catalogPicturesRequest;
        private readonly IPartCategoryPictureCache _partCategoryPictureCache;

        public PartCategoryPictureCacheService(ICatalogPicturesRequest catalogPicturesRequest, IPartCategoryPictureCache partCategoryPictureCache, ISettingsService settingsService) 
            : base(partCategoryPictureCache, settingsService)
        {
            _catalogPicturesRequest = catalogPicturesRequest;
            _partCategoryPictureCache = partCategoryPictureCache;
        }

        #region CacheServiceBase

        protected override async Task<bool> UpdateCache(Uri serverUri, DateTime fromDate)
        {
            var result = await InternalUpdateCache(serverUri, 1, fromDate);
         
            // This insert runs even after a failure, so it may receive entries from the earlier
            // pages only, or none at all if page 1 failed.
            await _partCategoryPictureCache.Insert(result.Item3);

            if (result.Item1)
            {
                await UpdateMetadataCache(result.Item2);
            }

            return result.Item1;
        }

        #endregion

        private async Task<Tuple<bool, string, IEnumerable<PartCategoryPictureInfoRaw>>> InternalUpdateCache(Uri serverUri, int page, DateTime fromDate)
        {
            var partCategoryPicturesInfoRaw = await _catalogPicturesRequest.GetCategoryPictures(serverUri, page, fromDate);

            // A Left result is treated as a failure. It returns false, an empty date and no
            // entries.
            if (partCategoryPicturesInfoRaw.IsLeft)
            {
                return Tuple.Create(false, string.Empty, Enumerable.Empty<PartCategoryPictureInfoRaw>());
            }

            var partCategoryPicturesInfoPaginate = partCategoryPicturesInfoRaw.R;
            var dataTmp = Tuple.Create(true, partCategoryPicturesInfoPaginate.LatestUpdatedDate, partCategoryPicturesInfoPaginate.Entries.AsEnumerable());
            // The loop stops at TotalPages. With TotalPages = 2, page 1 calls page 2, and page 2
            // returns without recursing.
            if (page < partCategoryPicturesInfoPaginate.TotalPages)
            {
                var result = await InternalUpdateCache(serverUri, page + 1, fromDate);
                // The success flags are ANDed together, so one failed page makes the whole result
                // false. The entries stay in page order.
                return Tuple.Create(result.Item1 && dataTmp.Item1, result.Item2, dataTmp.Item3.Concat(result.Item3));
            }

            return dataTmp;
        }
    }
}
