/*
 * Declares a cache for travel options: Insert takes one raw details record, and Get takes no id
 * and converts the stored record with the builder.
 */
using System;
using System.Threading.Tasks;
using Velvivio.DataSource.Cache.SQLite;
using Velvivio.Model.Travel;
using Velvivio.Model.Travel.Raw;

namespace Velvivio.DataSource.Cache.Travel
{
    public interface ITravelOptionsCache : IManageCache<TravelOptionsMetadataRaw>, IRemoveCache, IMetadataCache<TravelOptionsMetadataRaw>
    {
        Task Insert(TravelOptionsDetailsRaw travelOptions);

        Task<ITravelOptions> Get(Func<TravelOptionsDetailsRaw,ITravelOptions> builder);
    }
}
