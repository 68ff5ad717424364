/*
 * Refreshes the local custom-field cache from a paged server request. UpdateCache, overriding the
 * base cache service, starts the recursive InternalUpdateCache at page 1. It converts the gathered
 * JSON entries with ToRaw, inserts them, and passes the latest updated date to UpdateMetadataCache
 * only when every requested page succeeded. A failed page still lets the entries of earlier pages
 * be inserted, but the metadata date stays unchanged.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Velvivio.DataSource.Cache.CustomField;
using Velvivio.DataSource.CustomField;
using Velvivio.Service.Settings;

namespace Velvivio.Service.Cache.CustomField
{
    public class CustomFieldCacheService : CacheServiceBase<Model.CustomField.Raw.CustomFieldMetadataRaw>,
        ICustomFieldCacheService
    {
        private readonly ICustomFieldRequest _customFieldRequest;
        private readonly ICustomFieldCache _customFieldCache;

        public CustomFieldCacheService(ICustomFieldRequest customFieldRequest,
            ICustomFieldCache customFieldCache,
            ISettingsService settingsService)
            : base(customFieldCache, settingsService)
        {
            _customFieldRequest = customFieldRequest;
            _customFieldCache = customFieldCache;
        }

        protected override async Task<bool> UpdateCache(Uri serverUri, DateTime fromDate)
        {
            var (isSuccess, latestUpdatedDate, customField) = await InternalUpdateCache(serverUri, 1, fromDate);

            // This runs whether or not the fetch succeeded; when page 1 itself fails, the sequence
            // is empty.
            await _customFieldCache.Insert(customField.Select(cf => cf.ToRaw()));

            if (isSuccess)
            {
                await UpdateMetadataCache(latestUpdatedDate);
            }

            return isSuccess;
        }

        private async Task<Tuple<bool, string, IEnumerable<Model.CustomField.Json.CustomFieldJson>>>
            InternalUpdateCache(Uri serverUri,
                int page,
                DateTime fromDate)
        {
            var result = await _customFieldRequest.Get(serverUri, page, fromDate);

            if (result.IsLeft)
            {
                return Tuple.Create(false, string.Empty, Enumerable.Empty<Model.CustomField.Json.CustomFieldJson>());
            }

            var data = result.R;
            var dataTmp = Tuple.Create(true, data.LatestUpdatedDate, data.Entries.AsEnumerable());

            // The recursion ends at the last page, so with a TotalPages of 0 or 1 only page 1 is
            // requested. Each extra page adds one nested await.
            if (page < data.TotalPages)
            {
                var dataNext = await InternalUpdateCache(serverUri, page + 1, fromDate);

                return Tuple.Create(dataNext.Item1 && dataTmp.Item1,
                    dataNext.Item2, 
                    dataTmp.Item3.Concat(dataNext.Item3));
            }
                
            return dataTmp;
        }
    }
}
