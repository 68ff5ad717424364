/*
 * Stores picture rows for parts in the shared SQLite cache and turns stored PartPictureInfoRaw
 * rows into IPartPictureInfo through a builder the caller supplies. Pictures can be removed one at
 * a time by id, per part, or all together with their metadata.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using System.Threading.Tasks;
using Velvivio.DataSource.Cache.SQLite;
using Velvivio.Model.Catalog.Raw;
using Velvivio.Model.Part;

namespace Velvivio.DataSource.Cache.Part;

public class PartPictureCache : IPartPictureCache
{
    private readonly ISQLiteCache _sqliteCache;

    public PartPictureCache(ISQLiteCache sqliteCache)
    {
        _sqliteCache = sqliteCache;
    }

    public async Task Insert(
        PartPictureInfoRaw picture)
    {
        await _sqliteCache.InsertOrReplaceAsync(picture).ConfigureAwait(false);
    }

    public async Task Insert(
        IEnumerable<PartPictureInfoRaw> pictures)
    {
        await _sqliteCache.InsertOrReplaceAllAsync(pictures).ConfigureAwait(false);
    }

	public async Task<IPartPictureInfo?> Find(
		Guid id,
		Func<PartPictureInfoRaw, IPartPictureInfo> builder)
	{
		var picture =
			await _sqliteCache.FindAsync<PartPictureInfoRaw>(id.ToString()).ConfigureAwait(false);

		// A missing row yields null without calling the builder.
		return picture == null ? null : builder(picture);
	}

    public async Task<IList<IPartPictureInfo>?> Select(
        Expression<Func<PartPictureInfoRaw, bool>> predicateExpr,
        Func<PartPictureInfoRaw, IPartPictureInfo> builder)
    {
        var pictures = await _sqliteCache.SelectAsync(predicateExpr).ConfigureAwait(false);

        // Filtering happens in the cache, and the builder runs on a thread-pool task where the
        // list is built.
        return await Task.Run(() => { return pictures.Select(builder).ToList(); })
            .ConfigureAwait(false);
    }

    public async Task InsertMetadata(
        PartPictureInfoMetadataRaw metadata)
    {
        await _sqliteCache.InsertOrReplaceAsync(metadata).ConfigureAwait(false);
    }

    public async Task Remove(Guid id)
    {
        await _sqliteCache.DeleteAsync<PartPictureInfoRaw>(id.ToString()).ConfigureAwait(false);
    }
    
    public async Task RemoveAll(Guid partId)
    {
        // The part id is turned into a string once, outside the predicate, so the expression
        // compares PartId with a captured string. Only this part's pictures are deleted, and
        // metadata rows stay.
        var sPartId = partId.ToString();
        await _sqliteCache.DeleteRangeAsync<PartPictureInfoRaw>(e => e.PartId == sPartId)
            .ConfigureAwait(false);
    }

    public async Task RemoveAll()
    {
        // Clears metadata and pictures at the same time. A failure in either surfaces when the
        // combined task is awaited.
        await Task.WhenAll(
                _sqliteCache.DeleteAllAsync<PartPictureInfoMetadataRaw>(),
                _sqliteCache.DeleteAllAsync<PartPictureInfoRaw>())
            .ConfigureAwait(false);
    }
}
