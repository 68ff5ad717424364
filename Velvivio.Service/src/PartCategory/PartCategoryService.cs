/*
 * Looks up part categories in a local cache and converts raw category rows into models. Get turns
 * a missing category into an Either holding a localized error instead of returning null. GetBy
 * passes the caller's predicate to the cache and maps each row the same way.
 */
using System;
using System.Collections.Generic;
using System.Linq.Expressions;
using System.Threading.Tasks;
using Velvivio.DataSource.Cache.PartCategory;
using Velvivio.Model.PartCategory;
using Velvivio.Model.PartCategory.Raw;
using Velvivio.Resource;
using Velvivio.Toolkit;

namespace Velvivio.Service.PartCategory
{
    public class PartCategoryService : IPartCategoryService
    {
        private readonly IPartCategoryCache _partCategoryCache;

        public PartCategoryService(IPartCategoryCache partCategoryCache)
        {
            _partCategoryCache = partCategoryCache;
        }

        public async Task<IEither<string, IPartCategory>> Get(Guid categoryId)
        {
            var iPartCategory = await _partCategoryCache.Get(categoryId, BuildPartCategory)
                                                        .ConfigureAwait(false);
            // A null from the cache becomes a Left carrying the UnableGetPartCategory message.
            return iPartCategory == null ? Either.Left<string, IPartCategory>(AppResources.UnableGetPartCategory) : Either.Right<string, IPartCategory>(iPartCategory);
        }

        public async Task<IList<IPartCategory>> GetBy(Expression<Func<PartCategoryRaw, bool>> predicateExpr)
        {
            return await _partCategoryCache.GetBy(predicateExpr, BuildPartCategory)
                                           .ConfigureAwait(false);
        }

        /// <summary>
        /// Id and CatalogId go through Guid.Parse and throw on malformed text. The parent id uses
        /// TryParse, so a missing or unparsable parent id leaves the parent null.
        /// </summary>
        private IPartCategory BuildPartCategory(PartCategoryRaw partCategory)
        {
            var id         = Guid.Parse(partCategory.Id);
            var catalogId  = Guid.Parse(partCategory.CatalogId);
            var label      = partCategory.Label;
            var hasParsed  = Guid.TryParse(partCategory.ParentCategoryId, out Guid parsedParentCategoryId);
            return new PartCategoryModel(id, catalogId, label, hasParsed ? parsedParentCategoryId : (Guid?) null);
        }
    }
}
