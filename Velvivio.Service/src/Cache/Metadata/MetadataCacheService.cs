/*
 * Tracks which server and user the local cache belongs to. IsNewEnvironment compares the stored
 * context record with the current server URI and authenticated user. UpdateMetadataCache
 * overwrites that record with the current values and the current time as the last cleaning time.
 */
using System;
using System.Threading.Tasks;
using Velvivio.DataSource.Cache.Metadata;
using Velvivio.Model.Authentication;
using Velvivio.Model.Cache;
using Velvivio.Service.Cache.Authentication;
using Velvivio.Service.Settings;

namespace Velvivio.Service.Cache.Metadata
{
    public class MetadataCacheService : IMetadataCacheService
    {
        private readonly IMetadataCache _metadataCache;
        private readonly ISettingsService _settingsService;
        private readonly IAuthenticationCacheService _authenticationCacheService;

        public MetadataCacheService(
            IMetadataCache metadataCache,
            ISettingsService settingsService,
            IAuthenticationCacheService authenticationCacheService)
        {
            _metadataCache = metadataCache;
            _settingsService = settingsService;
            _authenticationCacheService = authenticationCacheService;
        }

        public async Task<bool> IsNewEnvironment()
        {
            var metadata = await _metadataCache.GetMetadata(BuilderContextMetadata);
            
            // This is fist start => risk no metadata
            if (metadata == null)
                return true;
            
            var serverUri = await _settingsService.GetServerUri();
            var userData = await _authenticationCacheService.GetUserIdentity();

            // Compares the URI text as written, so the same server given with and without a
            // trailing slash counts as a new environment, as does any change of username.
            return metadata.Server != serverUri.OriginalString
                   || metadata.Username != userData.Username;
        }

        public async Task UpdateMetadataCache()
        {
            var serverUri = await _settingsService.GetServerUri();
            var userData = await _authenticationCacheService.GetUserIdentity();

            // LastCleaning is stamped with DateTime.Now, which is local time rather than UTC.
            var metadata = new ContextMetadataRaw
            {
                Username = userData.Username,
                Server = serverUri.OriginalString,
                LastCleaning = DateTime.Now
            };

            await _metadataCache.InsertMetadata(metadata);
        }

        /// <summary>
        /// Maps the stored record to the model that IsNewEnvironment reads. Only Id, Username and
        /// Server are carried over, so LastCleaning is not available there.
        /// </summary>
        private static IContextMetadata BuilderContextMetadata(ContextMetadataRaw metadata)
        {
            return new ContextMetadata(metadata.Id, metadata.Username, metadata.Server);
        }
    }
}
