using System;
using System.Threading.Tasks;
using Velvivio.Model.Cache;

namespace Velvivio.DataSource.Cache.Metadata
{
    /// <summary>
    /// Interface for metadata cache service
    /// </summary>
    public interface IMetadataCache
    {
        /// <summary>
        /// Get metadata for specific databse table
        /// </summary>
        /// <param name="builder">function that allow to transform <see cref="ContextMetadataRaw"/> to <see cref="IContextMetadata"/></param>
        Task<IContextMetadata> GetMetadata(Func<ContextMetadataRaw, IContextMetadata> builder);

        /// <summary>
        /// Insert or update metadata
        /// </summary>
        /// <param name="metadata">metadata to update or insert</param>
        Task InsertMetadata(ContextMetadataRaw metadata);
    }
}
