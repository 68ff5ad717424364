/*
 * Part catalog reads: paged search, lookup by id, expression-based queries and the manufacturer
 * list.
 */
using Velvivio.Model.Part;
using Velvivio.Model.Part.Raw;
using Velvivio.Toolkit;
using System;
using System.Collections.Generic;
using System.Linq.Expressions;
using System.Threading;
using System.Threading.Tasks;

namespace Velvivio.Service.Part
{
  public interface IPartService
  {
    /// <summary>
    /// Filters within one catalog by text and manufacturer, then returns a string, an int and the
    /// page of parts selected by skipCount and takeCount.
    /// </summary>
    Task<Tuple<string, int, IEnumerable<IPart>>> Search(Guid catalogId, string search, string manufacturer, int skipCount, int takeCount, CancellationTokenSource cancellationTokenSource);

    Task<IEither<string, IPart>> Get(Guid partId);
    
    Task<IList<IPart>> GetBy(Expression<Func<PartRaw, bool>> predicate);
    
    Task<IList<IPart>> GetBy<TKey>(Expression<Func<PartRaw, bool>> predicateExpr, Expression<Func<PartRaw, TKey>> orderExpr, int skipCount, int takeCount);

    Task<IList<string>> GetManufacturers();
  }
}
