using System;
using System.Collections.Generic;
using System.Linq.Expressions;
using System.Threading.Tasks;
using Velvivio.DataSource.Cache.SQLite;
using Velvivio.Model.Catalog.Raw;
using Velvivio.Model.Part;

namespace Velvivio.DataSource.Cache.Part
{
    /// <summary>
    /// Interface for part picture cache service.
    /// </summary>
    public interface IPartPictureCache : IManageCache<PartPictureInfoMetadataRaw>, IRemoveCache, IMetadataCache<PartPictureInfoMetadataRaw>
    {
        /// <summary>
        /// Insert or update part picture info
        /// </summary>
        /// <param name="picture">part picture info to insert or update</param>
        Task Insert(PartPictureInfoRaw picture);

        /// <summary>
        /// Insert or update part picture info
        /// </summary>
        /// <param name="pictures">part picture info to insert or update</param>
        Task Insert(IEnumerable<PartPictureInfoRaw> pictures);

        /// <summary>
        /// Find specific part picture info
        /// </summary>
        /// <param name="id">part id</param>
        /// <param name="builder">function that allow to transform <see cref="PartPictureInfoRaw"/> to <see cref="IPartPictureInfo"/></param>
        Task<IPartPictureInfo> Find(Guid id, Func<PartPictureInfoRaw, IPartPictureInfo> builder);

        /// <summary>
        /// Select cached part pictures that cover a specific predicate
        /// </summary>
        /// <param name="predicateExpr">search query prdicate</param>
        /// <param name="builder">function that allow to transform <see cref="PartPictureInfoRaw"/> to <see cref="IPartPictureInfo"/></param>
        Task<IList<IPartPictureInfo>> Select(Expression<Func<PartPictureInfoRaw, bool>> predicateExpr, Func<PartPictureInfoRaw, IPartPictureInfo> builder);

        /// <summary>
        /// Remove a part picture
        /// </summary>
        /// <param name="id">part id</param>
        Task Remove(Guid id);

        /// <summary>
        /// Remove all part pictures that share the same part id
        /// </summary>
        /// <param name="partId">part id</param>
        Task RemoveAll(Guid partId);
    }
}
