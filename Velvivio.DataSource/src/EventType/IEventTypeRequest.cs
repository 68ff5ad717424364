using System;
using System.Threading.Tasks;
using Velvivio.Model;
using Velvivio.Model.EventType.Json;
using Velvivio.Toolkit;

namespace Velvivio.DataSource.EventType
{
    /// <summary>
    /// Event type request
    /// </summary>
    public interface IEventTypeRequest
    {
        /// <summary>
        /// Get event types
        /// </summary>
        /// <param name="serverUri">The server uri</param>
        /// <param name="page">The page</param>
        /// <param name="fromDate">From what date</param>
        /// <returns>Event types</returns>
        Task<IRight<PaginateData<EventTypeJson>>> Get(Uri serverUri, int page, DateTime fromDate);
    }
}
