using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Velvivio.Model.HttpRequest.Base;
using Velvivio.Toolkit;

namespace Velvivio.DataSource.Cache.Network
{
    /// <summary>
    /// Queue of HTTP requests kept for later sending. Dequeue and Peek wrap the request in IRight,
    /// so an empty queue is reported through that result rather than as a bare null.
    /// </summary>
    public interface INetworkRequestCache
    {
        /// <summary>
        /// Return true if the network request queue is empty,
        /// otherwise false
        /// </summary> 
        Task<bool> IsEmpty();

        /// <summary>
        /// Return true if a network request in the queue fullfil a specified condition,
        /// otherwise false
        /// </summary>
        /// <param name="predicate">The condition to test against each network request</param>
        Task<bool> IsExist(Func<IHttpRequest, bool> predicate);

        /// <summary>
        /// Add a new network request to the queue
        /// </summary>
        /// <param name="httpRequest">Network request</param>
        Task Enqueue(IHttpRequest httpRequest);

        /// <summary>
        /// Remove a network request from the queue
        /// </summary>
        Task<IRight<IHttpRequest>> Dequeue();

        /// <summary>
        /// Return a network request but doesn't remove it from the queue
        /// </summary>
        Task<IRight<IHttpRequest>> Peek();

        /// <summary>
        /// Remove all network requests in the queue
        /// </summary>
        Task RemoveAll();

        /// <summary>
        /// Raise when network requests cache is updated
        /// </summary>
        event EventHandler<bool> CachedRequestsUpdated;

        /// <summary>
        /// Reads the stored list of merged document ids, which is kept apart from the request queue
        /// itself.
        /// </summary>
        Task<List<Guid>> GetMergedDocumentIds();

        /// <summary>
        /// Stores the given list of merged document ids.
        /// </summary>
        Task SetMergedDocumentIds(List<Guid> ids);

        /// <summary>
        /// Clears the stored merged document ids; the request queue is not touched by this call.
        /// </summary>
        Task RemoveMergedDocumentIds();

        /// <summary>
        /// Returns the whole request queue as one Queue, with its order kept.
        /// </summary>
        Task<Queue<IHttpRequest>> Get();

        /// <summary>
        /// Stores the given queue of requests as the cached queue.
        /// </summary>
        Task Set(Queue<IHttpRequest> requests);
    }
}
