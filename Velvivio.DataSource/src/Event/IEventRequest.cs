using System;
using System.Threading.Tasks;
using Velvivio.Model;
using Velvivio.Model.Event;
using Velvivio.Model.Event.Json;
using Velvivio.Toolkit;

namespace Velvivio.DataSource.Event
{
    /// <summary>
    /// Request about event
    /// </summary>
    public interface IEventRequest
    {
        /// <summary>
        /// Get events
        /// </summary>
        /// <param name="serverUri">The server uri</param>
        /// <param name="page">The page</param>
        /// <param name="fromDate">From what date</param>
        /// <returns>Events</returns>
        Task<IRight<PaginateData<EventJson>>> Get(Uri serverUri, int page, DateTime fromDate);

        /// <summary>
        /// Create a new event
        /// </summary>
        /// <param name="serverUri">The server uri</param>
        /// <param name="eventToCreate">The event to create</param>
        /// <returns>True if create done with success</returns>
        Task<bool> New(Uri serverUri, IEventToCreate eventToCreate);
        
        /// <summary>
        /// Update the given event
        /// </summary>
        /// <param name="serverUri">The server uri</param>
        /// <param name="eventToUpdate">The event to update</param>
        /// <returns>True if update done with success</returns>
        Task<bool> Update(Uri serverUri, IEventToUpdate eventToUpdate);

        /// <summary>
        /// Cancel recurring of the given event
        /// </summary>
        /// <param name="serverUri">The server uri</param>
        /// <param name="eventId">The event id</param>
        /// <returns>True if cancel done with success</returns>
        Task<bool> CancelRecurring(Uri serverUri, Guid eventId);
    }
}
