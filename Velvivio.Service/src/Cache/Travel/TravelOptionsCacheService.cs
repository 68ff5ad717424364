/*
 * Downloads the travel options from the server, stores their raw form in the local travel options
 * cache and records LastUpdatedAt as metadata; false means the request failed and nothing was
 * written.
 */
using System;
using System.Threading.Tasks;
using Velvivio.DataSource.Cache.Travel;
using Velvivio.DataSource.Travel;
using Velvivio.Model.Travel.Json;
using Velvivio.Model.Travel.Raw;
using Velvivio.Service.Settings;

namespace Velvivio.Service.Cache.Travel
{
    public class TravelOptionsCacheService : CacheServiceBase<TravelOptionsMetadataRaw>, ITravelOptionsCacheService
    {
        private readonly ITravelOptionsRequest _travelOptionsRequest;

        private readonly ITravelOptionsCache _travelOptionsCache;

        public TravelOptionsCacheService(ITravelOptionsRequest travelOptionsRequest,
                                         ITravelOptionsCache travelOptionsCache,
                                         ISettingsService settingsService) : base(travelOptionsCache, settingsService)
        {
            _travelOptionsRequest = travelOptionsRequest;
            _travelOptionsCache = travelOptionsCache;
        }

        /// <summary>
        /// fromDate is ignored, and the full options object is requested each time.
        /// </summary>
        protected override async Task<bool> UpdateCache(Uri serverUri, DateTime fromDate)
        {
            var dataAwait = await _travelOptionsRequest.Get(serverUri);
            if (dataAwait.IsLeft)
            {
                return false;
            }

            // The Right value is converted with ToRaw and inserted as it is, and the metadata is
            // written only after that insert completes.
            TravelOptionsJson data = dataAwait.R;
            await _travelOptionsCache.Insert(data.ToRaw());
            await UpdateMetadataCache(data.LastUpdatedAt);

            return true;
        }
    }
}
