using System;
using System.Threading.Tasks;
using Velvivio.Model.Settings.Json;
using Velvivio.Toolkit;

namespace Velvivio.DataSource.Settings
{
    /// <summary>
    /// Planning settings request
    /// </summary>
    public interface IPlanningSettingsRequest
    {
        /// <summary>
        /// Get planning settings
        /// </summary>
        /// <param name="serverUri">The server uri</param>
        /// <returns>Planning settings</returns>
        Task<IRight<PlanningSettingsJson>> Get(Uri serverUri);
    }
}
