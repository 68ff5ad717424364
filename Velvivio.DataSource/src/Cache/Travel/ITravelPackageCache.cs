/*
 * Declares a cache for travel packages that are inserted in batches and read back either by id or
 * through a cancellable search.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using Velvivio.DataSource.Cache.SQLite;
using Velvivio.Model.Travel;
using Velvivio.Model.Travel.Raw;

namespace Velvivio.DataSource.Cache.Travel
{
    public interface ITravelPackageCache : IManageCache<TravelPackageMetadataRaw>, IRemoveCache, IMetadataCache<TravelPackageMetadataRaw>
    { 
        Task Insert(IEnumerable<TravelPackageRaw> travelPackages);

        /// <summary>
        /// Results are paired with the search string, and the predicate and order are plain
        /// delegates, not expressions.
        /// </summary>
        Task<Tuple<string, IEnumerable<ITravelPackage>>> Select<TKey>(string search, Func<TravelPackageRaw, bool> predicate, Func<TravelPackageRaw, TKey> order, Func<TravelPackageRaw, ITravelPackage> builder, CancellationTokenSource cancellationTokenSource);

        Task<ITravelPackage> Get(Guid id, Func<TravelPackageRaw, ITravelPackage> builder);

        Task Remove(Guid id);
    }
}
