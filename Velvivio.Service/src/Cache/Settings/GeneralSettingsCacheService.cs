/*
 * Downloads the general settings from the server and stores them in the local settings cache, then
 * records their UpdatedAt as metadata; it returns false only when the request fails.
 */
using System;
using System.Threading.Tasks;
using Velvivio.DataSource.Cache.Settings;
using Velvivio.DataSource.Settings;
using Velvivio.Model.Settings.Raw;
using Velvivio.Service.Settings;

namespace Velvivio.Service.Cache.Settings
{
    public class GeneralSettingsCacheService : CacheServiceBase<GeneralSettingsMetadataRaw>, IGeneralSettingsCacheService
    {
        private readonly IGeneralSettingsRequest _generalSettingsRequest;

        private readonly IGeneralSettingsCache _settingsCache;

        public GeneralSettingsCacheService(IGeneralSettingsRequest generalSettingsRequest,
                                           IGeneralSettingsCache settingsCache,
                                           ISettingsService settingsService)
            : base(settingsCache, settingsService)
        {
            _generalSettingsRequest = generalSettingsRequest;
            _settingsCache          = settingsCache;
        }

        /// <summary>
        /// fromDate is not passed on, so the whole settings object is requested every time.
        /// </summary>
        protected override async Task<bool> UpdateCache(Uri serverUri, DateTime fromDate)
        {
            var dataAwait = await _generalSettingsRequest.Get(serverUri);
            if (dataAwait.IsLeft)
            {
                return false;
            }

            var data = dataAwait.R;

            // Do nothing.
            if (data == null)
            {
                // A null payload still counts as success, but neither the settings nor the
                // metadata are written.
                return true;
            }

            // The metadata is written after the settings, so if the insert throws, the previous
            // timestamp stays in place.
            await _settingsCache.Insert(data.ToRaw());
            await UpdateMetadataCache(data.UpdatedAt);

            return true;
        }
    }
}
