/*
 * Base class for per-entity cache services. Update reads the server URI from settings and passes
 * it, with fromDate, to the subclass's UpdateCache, whose bool result becomes the success value
 * for that entity. Subclasses call UpdateMetadataCache to record the server's latest update time
 * as a metadata row.
 */
using System;
using System.Threading.Tasks;
using Velvivio.Toolkit.Extensions;
using Velvivio.DataSource.Cache.SQLite;
using Velvivio.Model.Cache;
using Velvivio.Service.Settings;
using Velvivio.Toolkit.Network;
using Plugin.Media.Abstractions;
using Velvivio.Toolkit.Extensions;
using System.Globalization;

namespace Velvivio.Service.Cache
{
    public abstract class CacheServiceBase<TMetadataCache>
        where TMetadataCache : SQLiteObject, IMetadata, new()
    {
        private readonly IManageCache<TMetadataCache> _cache;
        private readonly ISettingsService _settingsService;

        protected CacheServiceBase(IManageCache<TMetadataCache> cache, ISettingsService settingsService)
        {
            _cache = cache;
            _settingsService = settingsService;
        }

        public async Task<bool> Update(DateTime fromDate)
        {
            var serverUri = await _settingsService.GetServerUri();

            return await UpdateCache(serverUri, fromDate);
        }

        /// <summary>
        /// Inserts nothing when the value is null or empty, cannot be parsed, or parses to
        /// DateTime.MinValue.
        /// </summary>
        protected async Task UpdateMetadataCache(string latestUpdatedDate)
        {
            if (latestUpdatedDate.IsNullOrEmpty())
                return;

            // Only whole seconds with a literal trailing Z are accepted, so fractional seconds or
            // numeric offsets fail and no metadata is stored. AdjustToUniversal makes the parsed
            // value UTC.
            if (!DateTime.TryParseExact(latestUpdatedDate, "yyyy-MM-ddTHH:mm:ssZ", CultureInfo.InvariantCulture, DateTimeStyles.AdjustToUniversal, out var lastUpdatedDate))
                return;

            if (lastUpdatedDate == DateTime.MinValue)
                return;

            var metadata = new TMetadataCache
            {
                LastUpdated = lastUpdatedDate
            };

            await _cache.InsertMetadata(metadata);
        }

        /// <summary>
        /// Receives the server URI already resolved by Update. Returning false marks this entity's
        /// update as failed in the caller's combined result.
        /// </summary>
        protected abstract Task<bool> UpdateCache(Uri serverUri, DateTime fromDate);
    }
}
