/*
 * Keeps one context metadata record in the SQLite cache. Reads look it up under the fixed key
 * METADATA and turn it into a domain object with the caller's builder, and writes insert or
 * replace the raw record.
 */
using System;
using System.Threading.Tasks;
using Velvivio.DataSource.Cache.SQLite;
using Velvivio.Model.Cache;

namespace Velvivio.DataSource.Cache.Metadata
{
    public class MetadataCache : IMetadataCache
    {
        private readonly ISQLiteCache _sqliteCache;

        public MetadataCache(ISQLiteCache sqliteCache)
        {
            _sqliteCache = sqliteCache;
        }


        public async Task<IContextMetadata> GetMetadata(Func<ContextMetadataRaw, IContextMetadata> builder)
        {
            var metadata = await _sqliteCache.FindAsync<ContextMetadataRaw>("METADATA")
                .ConfigureAwait(false);

            // Returns null when nothing is stored under that key, without calling the builder.
            return metadata == null ? null : builder(metadata);
        }


        public async Task InsertMetadata(ContextMetadataRaw metadata)
        {
            await _sqliteCache.InsertOrReplaceAsync(metadata)
                .ConfigureAwait(false);
        }
    }
}
