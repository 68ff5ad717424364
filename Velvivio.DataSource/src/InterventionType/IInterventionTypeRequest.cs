using System;
using System.Threading.Tasks;
using Velvivio.Model;
using Velvivio.Model.Intervention.Type.Json;
using Velvivio.Toolkit;

namespace Velvivio.DataSource.InterventionType
{
    /// <summary>
    /// Intervention type request
    /// </summary>
    public interface IInterventionTypeRequest
    {
        /// <summary>
        /// Get intervention type
        /// </summary>
        /// <param name="serverUri">The server uri</param>
        /// <param name="page">The page</param>
        /// <param name="fromDate">From what date</param>
        /// <returns>Intervention types</returns>
        Task<IRight<PaginateData<InterventionTypeJson>>> Get(Uri serverUri, int page, DateTime fromDate);
    }
}
