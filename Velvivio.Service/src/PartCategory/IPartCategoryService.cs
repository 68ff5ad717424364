/*
 * Part category reads by id, or by an expression tree over PartCategoryRaw that the implementation
 * can inspect or translate into a query.
 */
using Velvivio.Model.PartCategory;
using Velvivio.Model.PartCategory.Raw;
using Velvivio.Toolkit;
using System;
using System.Collections.Generic;
using System.Linq.Expressions;
using System.Threading.Tasks;

namespace Velvivio.Service.PartCategory
{
  public interface IPartCategoryService
  {
    Task<IEither<string, IPartCategory>> Get(Guid categoryId);

    Task<IList<IPartCategory>> GetBy(Expression<Func<PartCategoryRaw, bool>> predicate);
  }
}
