/*
 * Loads part categories changed since a date from the server, one page at a time. It then inserts
 * them into the part category cache and records the server's latest update date as metadata. The
 * recursive InternalUpdateCache gathers the pages into a single success flag, date and entry
 * sequence.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Velvivio.DataSource.Cache.PartCategory;
using Velvivio.DataSource.PartCategory;
using Velvivio.Model;
using Velvivio.Model.PartCategory.Raw;
using Velvivio.Service.Settings;
using Velvivio.Toolkit;

namespace Velvivio.Service.Cache.PartCategory
{
    public class PartCategoryCacheService : CacheServiceBase<PartCategoryMetadataRaw>, IPartCategoryCacheService
    {
        private readonly IPartCategoryRequest _partCategoryRequest;
        private readonly IPartCategoryCache _partCategoryCache;

        public PartCategoryCacheService(IPartCategoryRequest partCategoryRequest, IPartCategoryCache partCategoryCache, ISettingsService settingsService)
            : base(partCategoryCache, settingsService)
        {
            _partCategoryRequest = partCategoryRequest;
            _partCategoryCache = partCategoryCache;
        }

        #region CacheServiceBase

        /// <summary>
        /// The returned flag is true only when every page was fetched. A failure still inserts
        /// whatever entries came from the earlier pages.
        /// </summary>
        protected override async Task<bool> UpdateCache(Uri serverUri, DateTime fromDate)
        {
            var result = await InternalUpdateCache(serverUri, 1, fromDate);

            await _partCategoryCache.Insert(result.Item3);

            if (result.Item1)
            {
                await UpdateMetadataCache(result.Item2);
            }

            return result.Item1;
        }

        #endregion

        private async Task<Tuple<bool, string, IEnumerable<PartCategoryRaw>>> InternalUpdateCache(Uri serverUri, int page, DateTime fromDate)
        {
            var partCategoriesRaw = await _partCategoryRequest.Get(serverUri, page, fromDate);

            // A Left result counts as a failed request: this page contributes an empty date and no
            // entries.
            if (partCategoriesRaw.IsLeft)
            {
                return Tuple.Create(false, string.Empty, Enumerable.Empty<PartCategoryRaw>());
            }

            var partCategoriesPaginate = partCategoriesRaw.R;
            var dataTmp = Tuple.Create(true, partCategoriesPaginate.LatestUpdatedDate, partCategoriesPaginate.Entries.AsEnumerable());
            // More pages remain, so the next one is fetched before this page's data is combined.
            if (page < partCategoriesPaginate.TotalPages)
            {
                var result = await InternalUpdateCache(serverUri, page + 1, fromDate);
                // One failed page makes the whole result false. The date is taken from the last
                // page, and this page's entries come first.
                return Tuple.Create(result.Item1 && dataTmp.Item1, result.Item2, dataTmp.Item3.Concat(result.Item3));
            }

            return dataTmp;
        }
    }
}
