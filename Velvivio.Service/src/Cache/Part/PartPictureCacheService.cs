/*
 * Fetches part picture info changed since a date, through GetPartPictures, and stores it in the
 * part picture cache. UpdateCache starts at page 1. InternalUpdateCache calls itself once per
 * remaining page and joins every page's entries into one sequence. That result is inserted
 * whatever the outcome. The metadata date is updated only if no page request failed.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Velvivio.DataSource.Cache.Part;
using Velvivio.DataSource.Catalog;
using Velvivio.Model;
using Velvivio.Model.Catalog.Raw;
using Velvivio.Service.Cache.Part;
using Velvivio.Service.Settings;

namespace Velvivio.Service.Cache.Part
{
    public class PartPictureCacheService : CacheServiceBase<PartPictureInfoMetadataRaw>, IPartPictureCacheService
    {
        private readonly ICatalogPicturesRequest _catalogPicturesRequest;
        private readonly IPartPictureCache _partPictureCache;

        public PartPictureCacheService(ICatalogPicturesRequest catalogPicturesRequest, IPartPictureCache partPictureCache, ISettingsService settingsService)
            : base(partPictureCache, settingsService)
        {
            _catalogPicturesRequest = catalogPicturesRequest;
            _partPictureCache = partPictureCache;
        }

        #region CacheServiceBase

        protected override async Task<bool> UpdateCache(Uri serverUri, DateTime fromDate)
        {
            // The tuple holds the success flag, the latest update date and the entries.
            var result = await InternalUpdateCache(serverUri, 1, fromDate);

            await _partPictureCache.Insert(result.Item3);

            if (result.Item1)
            {
                await UpdateMetadataCache(result.Item2);
            }

            return result.Item1;
        }

        #endregion

        /// <summary>
        /// With TotalPages = 3, page 3 returns (true, d3, e3), page 2 returns (true, d3, e2+e3) and
        /// page 1 returns (true, d3, e1+e2+e3). If page 3 fails instead, page 1 returns (false, "",
        /// e1+e2).
        /// </summary>
        private async Task<Tuple<bool, string, IEnumerable<PartPictureInfoRaw>>> InternalUpdateCache(Uri serverUri, int page, DateTime fromDate)
        {
            var partPicturesInfoRaw = await _catalogPicturesRequest.GetPartPictures(serverUri, page, fromDate);

            if (partPicturesInfoRaw.IsLeft)
            {
                return Tuple.Create(false, string.Empty, Enumerable.Empty<PartPictureInfoRaw>());
            }

            var partPicturesInfoPaginate = partPicturesInfoRaw.R;
            var dataTmp = Tuple.Create(true, partPicturesInfoPaginate.LatestUpdatedDate, partPicturesInfoPaginate.Entries.AsEnumerable());
            // When TotalPages is 0 or 1, recursion stops after the first page. The call depth
            // grows with the page count.
            if (page < partPicturesInfoPaginate.TotalPages)
            {
                var result = await InternalUpdateCache(serverUri, page + 1, fromDate);
                return Tuple.Create(result.Item1 && dataTmp.Item1, result.Item2, dataTmp.Item3.Concat(result.Item3));
            }

            return dataTmp;
        }
    }
}
