using System;
using System.Collections.Generic;
using System.Linq.Expressions;
using System.Threading.Tasks;
using Velvivio.DataSource.Cache.SQLite;
using Velvivio.Model.Catalog.Raw;
using Velvivio.Model.PartCategory;
using Velvivio.Model.PartCategory.Raw;
using Velvivio.Toolkit;

namespace Velvivio.DataSource.Cache.PartCategory
{
    /// <summary>
    /// Interface for part category cache service.
    /// Each object cached via this interface is from type <see cref="PartCategoryRaw"/>
    /// which is wrapper from block construction <see cref="IPartCategory"/>.
    /// </summary>
    public interface IPartCategoryCache : IManageCache<PartCategoryMetadataRaw>, IRemoveCache, IMetadataCache<PartCategoryMetadataRaw>
    {
        /// <summary>
        /// Insert or update part category
        /// </summary>
        /// <param name="categories">part categories to insert or update</param>
        Task Insert(IEnumerable<PartCategoryRaw> categories);

        /// <summary>
        /// Select cached list of part categories that cover specific predicate
        /// </summary>
        /// <param name="predicate">search query prdicate</param>
        /// <param name="builder">function that allow to transform <see cref="PartCategoryRaw"/> to <see cref="IPartCategory"/></param>
        Task<IList<IPartCategory>> GetBy(Expression<Func<PartCategoryRaw, bool>> predicate, Func<PartCategoryRaw, IPartCategory> builder);

        /// <summary>
        /// Get specific part category using part category id
        /// </summary>
        /// <param name="id">part category id</param>
        /// <param name="builder">function that allow to transform <see cref="PartCategoryRaw"/> to <see cref="IPartCategory"/></param>
        Task<IPartCategory> Get(Guid id, Func<PartCategoryRaw, IPartCategory> builder);

        /// <summary>
        /// Remove a part category
        /// </summary>
        /// <param name="id">part category id</param>
        Task Remove(Guid id);
    }
}
