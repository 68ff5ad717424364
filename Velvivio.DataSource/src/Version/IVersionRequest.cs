using System;
using System.Threading.Tasks;
using Velvivio.Model.Version;
using Velvivio.Toolkit;

namespace Velvivio.DataSource.Version
{
    /// <summary>
    /// Request about mobile version
    /// </summary>
    public interface IVersionRequest
    {
        /// <summary>
        /// Get latest mobile version
        /// </summary>
        /// <param name="serverUri">The server uri</param>
        /// <returns>The latest mobile version</returns>
        Task<IRight<MobileVersionJson>> GetLatest(Uri serverUri);
    }
}
