/*
 * Persists raw travel options and their metadata in the SQLite cache and rebuilds the domain
 * object on demand. Get looks up the details row by a fixed key taken from a constant's name, so
 * the stored row must carry that key for the lookup to succeed.
 */
using System;
using System.Threading.Tasks;
using Velvivio.DataSource.Cache.SQLite;
using Velvivio.Model.Travel;
using Velvivio.Model.Travel.Raw;

namespace Velvivio.DataSource.Cache.Travel
{
    public class TravelOptionsCache : ITravelOptionsCache, IManageCache<TravelOptionsMetadataRaw>, IRemoveCache, IMetadataCache<TravelOptionsMetadataRaw>
    {
        private readonly ISQLiteCache _sqliteCache;

        public TravelOptionsCache(ISQLiteCache sqliteCache) => (_sqliteCache) = (sqliteCache);

        public async Task Insert(TravelOptionsDetailsRaw travelOptions)
        {
            await _sqliteCache.InsertOrReplaceAsync(travelOptions).ConfigureAwait(false);
        }

        public async Task<ITravelOptions> Get(Func<TravelOptionsDetailsRaw, ITravelOptions> builder)
        {
            var travelOptions = await _sqliteCache.FindAsync<TravelOptionsDetailsRaw>(nameof(Constant.Database.TRAVEL_OPTIONS)).ConfigureAwait(false);

            // An absent row returns null without calling the builder.
            return travelOptions is null ? null : builder(travelOptions);
        }

        public async Task InsertMetadata(TravelOptionsMetadataRaw metadata)
        {
            await _sqliteCache.InsertOrReplaceAsync(metadata).ConfigureAwait(false);
        }

        public async Task RemoveAll()
        {
            // Both tables are cleared concurrently; the task finishes once both deletes complete
            // and faults if either fails.
            await Task.WhenAll(_sqliteCache.DeleteAllAsync<TravelOptionsMetadataRaw>(), _sqliteCache.DeleteAllAsync<TravelOptionsDetailsRaw>()).ConfigureAwait(false);
        }
    }
}
