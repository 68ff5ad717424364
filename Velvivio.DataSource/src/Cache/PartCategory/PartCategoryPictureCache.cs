/*
 * Stores raw picture info records for part categories, along with their metadata, in the SQLite
 * cache, and returns domain picture info through a builder the caller supplies. Writes insert or
 * replace by key, and single lookups and deletes use the Guid in string form. Pictures can be
 * cleared either for one category, through a predicate on CategoryId, or all at once together with
 * their metadata.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using System.Threading.Tasks;
using Velvivio.DataSource.Cache.SQLite;
using Velvivio.Model.Catalog.Raw;
using Velvivio.Model.PartCategory;

namespace Velvivio.DataSource.Cache.PartCategory
{
    public class PartCategoryPictureCache : IPartCategoryPictureCache
    {
        private readonly ISQLiteCache _sqliteCache;

        public PartCategoryPictureCache(ISQLiteCache sqliteCache)
        {
            _sqliteCache = sqliteCache;
        }


        public async Task Insert(PartCategoryPictureInfoRaw picture)
        {
            await _sqliteCache.InsertOrReplaceAsync(picture)
                .ConfigureAwait(false);
        }


        public async Task Insert(IEnumerable<PartCategoryPictureInfoRaw> pictures)
        {
            await _sqliteCache.InsertOrReplaceAllAsync(pictures)
                .ConfigureAwait(false);
        }


        public async Task<IPartCategoryPictureInfo> Find(Guid id, Func<PartCategoryPictureInfoRaw, IPartCategoryPictureInfo> builder)
        {
            var picture = await _sqliteCache.FindAsync<PartCategoryPictureInfoRaw>(id.ToString())
                .ConfigureAwait(false);

            // Returns null when no picture has this id, and the builder is skipped.
            return picture == null ? null : builder(picture);
        }


        /// <summary>
        /// The predicate filters in SQLite. The builder then maps each row on a thread-pool task,
        /// and ToList keeps all of the mapping inside that task.
        /// </summary>
        public async Task<IList<IPartCategoryPictureInfo>> Select(Expression<Func<PartCategoryPictureInfoRaw, bool>> predicateExpr,
            Func<PartCategoryPictureInfoRaw, IPartCategoryPictureInfo> builder)
        {
            var pictures = await _sqliteCache.SelectAsync(predicateExpr)
                .ConfigureAwait(false);

            return await Task.Run(() =>
                    pictures.Select(builder).ToList())
                .ConfigureAwait(false);
        }

        public async Task InsertMetadata(PartCategoryPictureInfoMetadataRaw metadata)
        {
            await _sqliteCache.InsertOrReplaceAsync(metadata)
                .ConfigureAwait(false);
        }


        public async Task Remove(Guid id)
        {
            await _sqliteCache.DeleteAsync<PartCategoryPictureInfoRaw>(id.ToString())
                .ConfigureAwait(false);
        }


        public async Task RemoveAll(Guid categoryId)
        {
            // Converting before the lambda leaves the predicate comparing CategoryId to a captured
            // string. The stored category id must therefore match the lowercase, hyphenated form
            // that Guid.ToString produces.
            var sCategoryId = categoryId.ToString();

            await _sqliteCache.DeleteRangeAsync<PartCategoryPictureInfoRaw>(e => e.CategoryId == sCategoryId)
                .ConfigureAwait(false);
        }


        public async Task RemoveAll()
        {
            // Both tables are cleared concurrently. The per-category overload above deletes only
            // picture rows and leaves metadata in place.
            await Task.WhenAll(
                    _sqliteCache.DeleteAllAsync<PartCategoryPictureInfoMetadataRaw>(),
                    _sqliteCache.DeleteAllAsync<PartCategoryPictureInfoRaw>())
                .ConfigureAwait(false);
        }
    }
}
