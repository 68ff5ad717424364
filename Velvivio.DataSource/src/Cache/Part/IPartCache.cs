using System;
using System.Collections.Generic;
using System.Linq.Expressions;
using System.Threading;
using System.Threading.Tasks;
using Velvivio.DataSource.Cache.SQLite;
using Velvivio.Model.Catalog.Raw;
using Velvivio.Model.Part;
using Velvivio.Model.Part.Raw;
using Velvivio.Toolkit;

namespace Velvivio.DataSource.Cache.Part
{
    /// <summary>
    /// Interface for part cache service. Each object cached via this interface
    /// is from type <see cref="PartRaw"/> which is a cache wrapper from
    /// block construction <see cref="IPart"/>.
    /// </summary>
    public interface IPartCache : IManageCache<PartMetadataRaw>, IRemoveCache, IMetadataCache<PartMetadataRaw>
    {
        /// <summary>
        /// Insert or update parts
        /// </summary>
        /// <param name="parts">parts to insert or update</param>
        Task Insert(IEnumerable<PartRaw> parts);

        /// <summary>
        /// Select parts cached that cover specific predicate and order
        /// </summary>
        /// <param name="search">search decribe query</param>
        /// <param name="predicateExpr">search query predicate</param>
        /// <param name="order">search query order expression</param>
        /// <param name="skipCount">result data skip count</param>
        /// <param name="takeCount">result data header count</param>
        /// <param name="builder">function that allow to transform <see cref="PartRaw"/> to <see cref="IPart"/></param>
        /// <param name="cancellationTokenSource">if the action is call multiple time each pending action is cancelled except the last one</param>
        /// <typeparam name="TKey">Order key type</typeparam>
        /// <returns>Search result</returns>
        Task<Tuple<string, int, IEnumerable<IPart>>> Select<TKey>(string search, Expression<Func<PartRaw, bool>> predicateExpr, Func<PartRaw, TKey> order,
            int skipCount, int takeCount, Func<PartRaw, IPart> builder, CancellationTokenSource cancellationTokenSource);

        /// <summary>
        /// Get specific part cached using part id
        /// </summary>
        /// <param name="id">part id</param>
        /// <param name="builder">function that allow to transform <see cref="PartRaw"/> to <see cref="IPart"/></param>
        Task<IPart> Get(Guid id, Func<PartRaw, IPart> builder);

        /// <summary>
        /// Get all parts that covert specific predicate
        /// </summary>
        /// <param name="predicateExpr">search query predicate</param>
        /// <param name="builder">function that allow to transform <see cref="PartRaw"/> to <see cref="IPart"/></param>
        Task<IList<IPart>> GetBy(Expression<Func<PartRaw, bool>> predicateExpr, Func<PartRaw, IPart> builder);

        /// <summary>
        /// Select cached list of parts that cover specific predicate and order
        /// use skip and take count to perform pagination.
        /// </summary>
        /// <param name="predicateExpr">search query predicate</param>
        /// <param name="orderExpr">search query order expression</param>
        /// <param name="skipCount">result data skip count</param>
        /// <param name="takeCount">result data header count</param>
        /// <param name="builder">function that allow to transform <see cref="PartRaw"/> to <see cref="IPart"/></param>
        /// <typeparam name="TKey">Order key type</typeparam>
        Task<IList<IPart>> GetBy<TKey>(Expression<Func<PartRaw, bool>> predicateExpr, Expression<Func<PartRaw, TKey>> orderExpr,
            int skipCount, int takeCount, Func<PartRaw, IPart> builder);

        /// <summary>
        /// Get all manufacturer names
        /// </summary>
        Task<IList<string>> GetManufacturers();

        /// <summary>
        /// Remove a part
        /// </summary>
        /// <param name="id">part id</param>
        Task Remove(Guid id);
    }
}
