using System;
using System.Collections.Generic;
using System.Linq.Expressions;
using System.Threading;
using System.Threading.Tasks;
using Velvivio.DataSource.Cache.SQLite;
using Velvivio.Model.LaborPrice;
using Velvivio.Model.LaborPrice.Raw;
using Velvivio.Toolkit;

namespace Velvivio.DataSource.Cache.LaborPrice
{
    /// <summary>
    /// Interface for labor price cache service
    /// </summary>
    public interface ILaborPriceCache : IManageCache<LaborPriceMetadataRaw>, IRemoveCache, IMetadataCache<LaborPriceMetadataRaw>
    { 
        /// <summary>
        /// Insert or update labor prices
        /// </summary>
        /// <param name="laborPrices">labor prices to insert or update</param>
        Task Insert(IEnumerable<LaborPriceRaw> laborPrices);

        /// <summary>
        /// Get all labor prices with custom builder
        /// </summary>
        /// <param name="builder">function that allow to transform <see cref="LaborPriceRaw"/> to <see cref="ILaborPrice"/></param>
        Task<IList<ILaborPrice>> Select(Func<LaborPriceRaw, ILaborPrice> builder);

        /// <summary>
        /// Search a labor price using a specific search query
        /// </summary>
        /// <param name="search">search query name and description</param>
        /// <param name="predicate">search query predicate</param>
        /// <param name="keyOrderSelector">search query order selector</param>
        /// <param name="builder">function that allow to transform <see cref="LaborPriceRaw"/> to <see cref="ILaborPrice"/></param>
        /// <param name="cancellationTokenSource">if the action is call multiple time each action will be cancelled by it next call</param>
        /// <typeparam name="TKey">Order key type</typeparam>
        Task<Tuple<string, IEnumerable<ILaborPrice>>> Select<TKey>(string search, Func<LaborPriceRaw, bool> predicate,
            Func<LaborPriceRaw, TKey> keyOrderSelector, 
            Func<LaborPriceRaw, ILaborPrice> builder, 
            CancellationTokenSource cancellationTokenSource);

        /// <summary>
        /// Get specific labor price
        /// </summary>
        /// <param name="id">labor price id</param>
        /// <param name="builder">function that allow to transform <see cref="LaborPriceRaw"/> to <see cref="ILaborPrice"/></param>
        Task<ILaborPrice> Get(Guid id, Func<LaborPriceRaw, ILaborPrice> builder);

        /// <summary>
        /// Remove a labor price
        /// </summary>
        /// <param name="id">labor price id</param>
        Task Remove(Guid id);
    }
}
