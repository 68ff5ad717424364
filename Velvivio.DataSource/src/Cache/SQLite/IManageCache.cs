using Velvivio.Model.Cache;

namespace Velvivio.DataSource.Cache.SQLite
{
    /// <summary>
    /// A category's cache as the synchronization handles it: cleared on reset, and its last server
    /// update time kept as metadata.
    /// </summary>
    /// <typeparam name="TMetadataCache">Cache metadata type</typeparam>
    public interface IManageCache<in TMetadataCache> : IRemoveCache, IMetadataCache<TMetadataCache> where TMetadataCache : SQLiteObject, new()
    {
    }
}
