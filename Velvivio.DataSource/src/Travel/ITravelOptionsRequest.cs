using System;
using System.Threading.Tasks;
using Velvivio.Model.Travel.Json;
using Velvivio.Toolkit;

namespace Velvivio.DataSource.Travel
{
    /// <summary>
    /// Request for travel options
    /// </summary>
    public interface ITravelOptionsRequest
    {
        /// <summary>
        /// Get travel options
        /// </summary>
        /// <param name="serverUri">The server uri</param>
        /// <returns>Travel options</returns>
        Task<IRight<TravelOptionsJson>> Get(Uri serverUri);
    }
}
