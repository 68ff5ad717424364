using System;
using System.Collections.Generic;
using System.Linq.Expressions;
using System.Threading.Tasks;
using Velvivio.DataSource.Cache.SQLite;
using Velvivio.Model.Catalog.Raw;
using Velvivio.Model.PartCategory;

namespace Velvivio.DataSource.Cache.PartCategory
{
    /// <summary>
    /// Convenient methods to cache part category pictures
    /// </summary>
    public interface IPartCategoryPictureCache : IManageCache<PartCategoryPictureInfoMetadataRaw>, IRemoveCache,
        IMetadataCache<PartCategoryPictureInfoMetadataRaw>
    {
        /// <summary>
        /// Insert or update part category picture info
        /// </summary>
        /// <param name="picture">part category picture info to insert or update</param>
        Task Insert(PartCategoryPictureInfoRaw picture);


        /// <summary>
        /// Insert or update part category picture infos
        /// </summary>
        /// <param name="pictures">part category picture infos to insert or update</param>
        Task Insert(IEnumerable<PartCategoryPictureInfoRaw> pictures);

        /// <summary>
        /// Find specific part category picture info 
        /// </summary>
        /// <param name="id">part category id</param>
        /// <param name="builder">function that allow to transform <see cref="PartCategoryPictureInfoRaw"/> to <see cref="IPartCategoryPictureInfo"/></param>
        Task<IPartCategoryPictureInfo> Find(Guid id, Func<PartCategoryPictureInfoRaw, IPartCategoryPictureInfo> builder);

        /// <summary>
        /// Select cached list of part category picture infos that cover specific predicate
        /// </summary>
        /// <param name="predicateExpr">search query prdicate</param>
        /// <param name="builder">function that allow to transform <see cref="PartCategoryPictureInfoRaw"/> to <see cref="IPartCategoryPictureInfo"/></param>
        Task<IList<IPartCategoryPictureInfo>> Select(Expression<Func<PartCategoryPictureInfoRaw, bool>> predicateExpr,
            Func<PartCategoryPictureInfoRaw, IPartCategoryPictureInfo> builder);

        /// <summary>
        /// Remove a part category picture info
        /// </summary>
        /// <param name="id">part category id</param>
        Task Remove(Guid id);

        /// <summary>
        /// Remove all part category picture infos that share the same part id
        /// </summary>
        /// <param name="partId">part id</param>
        Task RemoveAll(Guid partId);
    }
}
