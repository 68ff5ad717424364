/*
 * Downloads part records changed since a date from a server, page by page, and stores them in the
 * part cache. UpdateCache starts the recursive InternalUpdateCache at page 1. That call returns
 * three things: a success flag, the server's latest update date and all collected entries. The
 * parts get their search fields refreshed before they are inserted. The metadata date is stored
 * only when every page request succeeded.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Velvivio.DataSource.Cache.Part;
using Velvivio.DataSource.Part;
using Velvivio.Model;
using Velvivio.Model.Part.Raw;
using Velvivio.Service.Settings;
using MoreLinq.Extensions;

namespace Velvivio.Service.Cache.Part
{
    public class PartCacheService : CacheServiceBase<PartMetadataRaw>, IPartCacheService
    {
        private readonly IPartRequest _partRequest;
        private readonly IPartCache _partCache;

        public PartCacheService(IPartRequest partRequest, IPartCache partCache, ISettingsService settingsService)
            : base(partCache, settingsService)
        {
            _partRequest = partRequest;
            _partCache = partCache;
        }

        #region CacheServiceBase

        protected override async Task<bool> UpdateCache(Uri serverUri, DateTime fromDate)
        {
            var result = await InternalUpdateCache(serverUri, 1, fromDate);

            // This runs before Insert, so the stored parts already carry their updated search
            // fields.
            result.Item3.ForEach(p => p.UpdateSearchFields());

            await _partCache.Insert(result.Item3);

            // If a later page failed, the entries from the pages before it are still inserted
            // above, but the metadata date stays unchanged.
            if (result.Item1)
            {
                await UpdateMetadataCache(result.Item2);
            }

            return result.Item1;
        }

        #endregion

        private async Task<Tuple<bool, string, IEnumerable<PartRaw>>> InternalUpdateCache(Uri serverUri, int page, DateTime fromDate)
        {
            var partsInfoRaw = await _partRequest.Get(serverUri, page, fromDate);

            if (partsInfoRaw.IsLeft)
            {
                return Tuple.Create(false, string.Empty, Enumerable.Empty<PartRaw>());
            }

            var partsInfoPaginate = partsInfoRaw.R;
            var dataTmp = Tuple.Create(true, partsInfoPaginate.LatestUpdatedDate, partsInfoPaginate.Entries.AsEnumerable());
            if (page < partsInfoPaginate.TotalPages)
            {
                var result = await InternalUpdateCache(serverUri, page + 1, fromDate);
                // The date comes from the deepest call, so it is the LatestUpdatedDate of the last
                // page fetched.
                return Tuple.Create(result.Item1 && dataTmp.Item1, result.Item2, dataTmp.Item3.Concat(result.Item3));
            }

            return dataTmp;
        }
    }
}
