/*
 * Downloads the planning settings from the server and stores their raw form in the local planning
 * settings cache, then records their UpdatedAt as metadata; it returns false only when the request
 * fails.
 */
using System;
using System.Threading.Tasks;
using Velvivio.DataSource.Cache.Settings;
using Velvivio.DataSource.Settings;
using Velvivio.Model.Settings.Raw;
using Velvivio.Service.Settings;

namespace Velvivio.Service.Cache.Settings
{
    public class PlanningSettingsCacheService : CacheServiceBase<PlanningSettingsMetadataRaw>, IPlanningSettingsCacheService
    {
        private readonly IPlanningSettingsRequest _planningSettingsRequest;

        private readonly IPlanningSettingsCache _planningSettingsCache;

        public PlanningSettingsCacheService(IPlanningSettingsRequest planningSettingsRequest,
                                            IPlanningSettingsCache planningSettingsCache,
                                            ISettingsService settingsService)
            : base(planningSettingsCache, settingsService)
        {
            _planningSettingsRequest = planningSettingsRequest;
            _planningSettingsCache   = planningSettingsCache;
        }

        /// <summary>
        /// fromDate is not used here: the whole planning settings object is requested on every
        /// update.
        /// </summary>
        protected override async Task<bool> UpdateCache(Uri serverUri, DateTime fromDate)
        {
            var dataAwait = await _planningSettingsRequest.Get(serverUri);
            if (dataAwait.IsLeft)
            {
                return false;
            }

            var data = dataAwait.R;

            // Do nothing.
            if (data == null)
            {
                // A null payload is reported as success, but neither the cache nor the metadata is
                // changed.
                return true;
            }

            // The settings are inserted before the metadata is written, so an exception during the
            // insert leaves the earlier timestamp as it was.
            await _planningSettingsCache.Insert(data.ToRaw());
            await UpdateMetadataCache(data.UpdatedAt);

            return true;
        }
    }
}
