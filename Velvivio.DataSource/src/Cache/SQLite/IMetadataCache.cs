using System.Threading.Tasks;
using Velvivio.Model.Cache;

namespace Velvivio.DataSource.Cache.SQLite
{
    /// <summary>
    /// Interface for cache services that store metadata about their cached table
    /// </summary>
    /// <typeparam name="TMetadataCache">Cache metadata type</typeparam>
    public interface IMetadataCache<in TMetadataCache> where TMetadataCache : SQLiteObject, new()
    {
        /// <summary>
        /// Insert or update metadata
        /// </summary>
        /// <param name="metadata">metadata to update or insert</param>
        Task InsertMetadata(TMetadataCache metadata);
    }
}
