/*
 * Stores raw part categories and their metadata in the SQLite cache, and returns them as domain
 * categories through a builder the caller supplies. Inserts replace rows that have the same key.
 * Single reads and deletes find a category by its Guid as a string, and RemoveAll clears both
 * tables.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using System.Threading.Tasks;
using Velvivio.DataSource.Cache.SQLite;
using Velvivio.Model.Catalog.Raw;
using Velvivio.Model.PartCategory;
using Velvivio.Model.PartCategory.Raw;

namespace Velvivio.DataSource.Cache.PartCategory
{
    public class PartCategoryCache : IPartCategoryCache
    {
        private readonly ISQLiteCache _sqliteCache;

        public PartCategoryCache(ISQLiteCache sqliteCache)
        {
            _sqliteCache = sqliteCache;
        }


        public async Task Insert(IEnumerable<PartCategoryRaw> categories)
        {
            await _sqliteCache.InsertOrReplaceAllAsync(categories)
                .ConfigureAwait(false);
        }


        public async Task<IList<IPartCategory>> GetBy(Expression<Func<PartCategoryRaw, bool>> predicateExpr, Func<PartCategoryRaw, IPartCategory> builder)
        {
            var categories = await _sqliteCache.SelectAsync(predicateExpr)
                .ConfigureAwait(false);

            // ToList inside Task.Run makes the builder convert every row on the thread-pool task,
            // not lazily after the method returns.
            return await Task.Run(() =>
                    categories.Select(builder).ToList())
                .ConfigureAwait(false);
        }


        public async Task<IPartCategory> Get(Guid id, Func<PartCategoryRaw, IPartCategory> builder)
        {
            var category = await _sqliteCache.FindAsync<PartCategoryRaw>(id.ToString())
                .ConfigureAwait(false);

            // A missing category yields null, and the builder is not called.
            return category == null ? null : builder(category);
        }


        public async Task InsertMetadata(PartCategoryMetadataRaw metadata)
        {
            await _sqliteCache.InsertOrReplaceAsync(metadata)
                .ConfigureAwait(false);
        }


        public async Task Remove(Guid id)
        {
            await _sqliteCache.DeleteAsync<PartCategoryRaw>(id.ToString())
                .ConfigureAwait(false);
        }


        public async Task RemoveAll()
        {
            // The two deletes run concurrently, with no order between metadata and categories, and
            // a failure in either one faults the awaited task.
            await Task.WhenAll(
                    _sqliteCache.DeleteAllAsync<PartCategoryMetadataRaw>(),
                    _sqliteCache.DeleteAllAsync<PartCategoryRaw>())
                .ConfigureAwait(false);
        }
    }
}
