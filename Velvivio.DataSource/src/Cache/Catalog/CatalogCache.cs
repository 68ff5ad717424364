/*
 * Stores catalog rows and their metadata in the shared SQLite cache and reads them back as models
 * built by a function the caller supplies. GetAll fetches rows and maps them on the thread pool.
 * Find maps one row looked up by Guid. Remove and RemoveAll delete one row, or clear rows and
 * metadata together.
 */
using Velvivio.DataSource.Cache.SQLite;
using Velvivio.Model.Catalog;
using Velvivio.Model.Catalog.Raw;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace Velvivio.DataSource.Cache.Catalog
{
    public class CatalogCache : ICatalogCache
    {
        readonly ISQLiteCache _sqliteCache;
        public CatalogCache(ISQLiteCache sqliteCache)
        {
            this._sqliteCache = sqliteCache;
        }

        public async Task Insert(IEnumerable<CatalogRaw> catalogs)
        {
            await this._sqliteCache.InsertOrReplaceAllAsync(catalogs)
                .ConfigureAwait(false);
        }

        public async Task<IList<ICatalog>> GetAll(Func<CatalogRaw, ICatalog> builder)
        {
            var catalogs = await this._sqliteCache.GetAllAsync<CatalogRaw>(null)
                .ConfigureAwait(false);

            // The list is built inside Task.Run, so the builder runs on the thread pool instead of
            // wherever the caller later enumerates.
            return await Task.Run(() =>
                catalogs
                    .Select(builder)
                    .ToList())
                .ConfigureAwait(false);
        }

        public async Task<ICatalog> Find(Guid id, Func<CatalogRaw, ICatalog> builder)
        {
            var skunkInfo = await this._sqliteCache.FindAsync<CatalogRaw>(id.ToString())
                .ConfigureAwait(false);

            // An unknown id yields null without calling the builder, so the builder never receives
            // a null row.
            return skunkInfo is null ? null : builder(skunkInfo);
        }

        public async Task InsertMetadata(CatalogMetadataRaw metadata)
        {
            await this._sqliteCache.InsertOrReplaceAsync(metadata)
                .ConfigureAwait(false);
        }

        public async Task Remove(Guid id)
        {
            // The id goes in as its default hyphenated string, the same form Find uses, so both
            // look up the same key.
            await this._sqliteCache.DeleteAsync<CatalogRaw>(id.ToString())
                .ConfigureAwait(false);
        }

        public async Task RemoveAll()
        {
            // Metadata and row deletes are started together and awaited as one task. A failure in
            // either faults the result.
            await Task.WhenAll(
                this._sqliteCache.DeleteAllAsync<CatalogMetadataRaw>(),
                this._sqliteCache.DeleteAllAsync<CatalogRaw>()
            ).ConfigureAwait(false);
        }
    }
}
