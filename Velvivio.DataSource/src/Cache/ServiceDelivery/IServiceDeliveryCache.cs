using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using Velvivio.DataSource.Cache.SQLite;
using Velvivio.Model.ServiceDelivery;
using Velvivio.Model.ServiceDelivery.Raw;
using Velvivio.Toolkit;

namespace Velvivio.DataSource.Cache.ServiceDelivery
{
    /// <summary>
    /// Interface for service delivery objects cache service.
    /// Each object cached via this interface is from type <see cref="ServiceDeliveryRaw"/>
    /// which is wrapper from block construction <see cref="IServiceDelivery"/>.
    /// </summary>
    public interface IServiceDeliveryCache : IManageCache<ServiceDeliveryMetadataRaw>, IRemoveCache, IMetadataCache<ServiceDeliveryMetadataRaw>
    { 
        /// <summary>
        /// Insert or update service deliveries
        /// </summary>
        /// <param name="serviceDeliveries">service deliveries to insert or update</param>
        Task Insert(IEnumerable<ServiceDeliveryRaw> serviceDeliveries);

        /// <summary>
        /// Search service deliveries that match a specific search query and return a pair
        /// of the search query and the matching service deliveries.
        /// </summary>
        /// <param name="search">search query name and description</param>
        /// <param name="predicate">search query predicate</param>
        /// <param name="order">search query order selector</param>
        /// <param name="builder">function that allow to transform <see cref="ServiceDeliveryRaw"/> to <see cref="IServiceDelivery"/></param>
        /// <param name="cancellationTokenSource">if the action is call multiple time each action will be cancelled by it next call</param>
        /// <typeparam name="TKey">Order key type</typeparam>
        Task<Tuple<string, IEnumerable<IServiceDelivery>>> Select<TKey>(string search, Func<ServiceDeliveryRaw, bool> predicate, Func<ServiceDeliveryRaw, TKey> order, Func<ServiceDeliveryRaw, IServiceDelivery> builder, CancellationTokenSource cancellationTokenSource);

        /// <summary>
        /// Get specific service delivery
        /// </summary>
        /// <param name="id">service delivery id</param>
        /// <param name="builder">function that allow to transform <see cref="ServiceDeliveryRaw"/> to <see cref="IServiceDelivery"/></param>
        Task<IServiceDelivery> Get(Guid id, Func<ServiceDeliveryRaw, IServiceDelivery> builder);

        /// <summary>
        /// Remove service delivery
        /// </summary>
        /// <param name="id">service delivery id</param>
        Task Remove(Guid id);
    }
}
