using System;
using System.Threading.Tasks;
using Velvivio.Model.Cache;
using Velvivio.Model.Data.Json;
using Velvivio.Toolkit;

namespace Velvivio.DataSource.Data
{
    /// <summary>
    /// Request to retrieve information about outdated data
    /// </summary>
    public interface IOutdatedDataRequest
    {
        /// <summary>
        /// Get outdated data information
        /// </summary>
        /// <param name="serverUri">The server uri</param>
        /// <param name="metadataSummary">The metadata summary</param>
        /// <returns>Outdated data information</returns>
        Task<IRight<OutdatedDataJson>> Get(Uri serverUri, IMetadataSummary metadataSummary);
    }
}
