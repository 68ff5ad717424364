using System;
using System.Threading.Tasks;
using Velvivio.Model.Settings.Json;
using Velvivio.Toolkit;

namespace Velvivio.DataSource.Settings
{
    /// <summary>
    /// General settings request
    /// </summary>
    public interface IGeneralSettingsRequest
    {
        /// <summary>
        /// Get general settings
        /// </summary>
        /// <param name="serverUri">The server uri</param>
        /// <returns>General settings</returns>
        Task<IRight<GeneralSettingsJson>> Get(Uri serverUri);
    }
}
