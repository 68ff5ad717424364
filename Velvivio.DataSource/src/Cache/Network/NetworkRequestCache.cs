/*
 * Persists a queue of pending HTTP requests as one JSON string under the HTTP_REQUESTS key, plus a
 * separate list of merged document ids. Each queue operation reads the whole list through Get,
 * changes it in memory and writes it back with Set. The queue methods therefore expect the caller
 * to already hold the shared Semaphore, and they raise CachedRequestsUpdated after each change.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Velvivio.Model.HttpRequest.Base;
using Velvivio.Toolkit;
using Velvivio.Toolkit.Extensions;
using Newtonsoft.Json;

namespace Velvivio.DataSource.Cache.Network
{
    public class NetworkRequestCache : INetworkRequestCache
    {
        /// <summary>
        /// It is static, so one single-slot gate covers every instance, and a count of zero means
        /// some caller has acquired it.
        /// </summary>
        public static readonly SemaphoreSlim Semaphore = new SemaphoreSlim(1, 1);

        private readonly JsonSerializerSettings _jsonSettings;
        private readonly IAkavacheCache _akavacheCache;

        public event EventHandler<bool> CachedRequestsUpdated;


        public NetworkRequestCache(IAkavacheCache akavacheCache)
        {
            _akavacheCache = akavacheCache;
            // Auto writes type names for values whose runtime type differs from the declared one,
            // so list elements declared as IHttpRequest come back as their concrete request types.
            _jsonSettings = new JsonSerializerSettings
            {
                TypeNameHandling = TypeNameHandling.Auto
            };
        }


        public async Task<bool> IsEmpty()
        {
            // Throws unless the semaphore is currently taken, because the read-modify-write
            // sequence here is guarded only when the caller has waited on it first.
            if (Semaphore.CurrentCount != 0)
                throw new MemberAccessException();

            var requests = await Get();

            return requests == null || !requests.Any();
        }


        public async Task<bool> IsExist(Func<IHttpRequest, bool> predicate)
        {
            if (Semaphore.CurrentCount != 0)
                throw new MemberAccessException();

            var requests = await Get();
            
            return requests != null && requests.Any(predicate);
        }


        public async Task Enqueue(IHttpRequest request)
        {
            if (Semaphore.CurrentCount != 0)
                throw new MemberAccessException();

            var requests = await Get();

            requests.Enqueue(request);

            await Set(requests);

            // The argument false signals that the queue is not empty after this change.
            CachedRequestsUpdated?.Invoke(this, false);
        }


        public async Task<IRight<IHttpRequest>> Dequeue()
        {
            if (Semaphore.CurrentCount != 0)
                throw new MemberAccessException();

            var requests = await Get();

            if (!requests.Any())
                return Either.Left<IHttpRequest>();

            var request = requests.Dequeue();

            await Set(requests);

            // The argument is true only when this dequeue removed the last request. For example,
            // with one queued request, dequeuing it leaves the queue empty and raises true.
            CachedRequestsUpdated?.Invoke(this, !requests.Any());

            return Either.Right(request);
        }


        public async Task<IRight<IHttpRequest>> Peek()
        {
            if (Semaphore.CurrentCount != 0)
                throw new MemberAccessException();

            var requests = await Get();

            return requests.Any() ? Either.Right(requests.Peek()) : Either.Left<IHttpRequest>();
        }


        public async Task RemoveAll()
        {
            await _akavacheCache.InvalidateString("HTTP_REQUESTS");
        }


        public async Task<List<Guid>> GetMergedDocumentIds()
        {
            return await _akavacheCache.GetObject<List<Guid>>("MERGED_DOCUMENT_IDS");
        }


        public async Task SetMergedDocumentIds(List<Guid> ids)
        {
            await _akavacheCache.InsertObject("MERGED_DOCUMENT_IDS", ids);
        }


        public async Task RemoveMergedDocumentIds()
        {
            await _akavacheCache.InvalidateObject<List<Guid>>("MERGED_DOCUMENT_IDS");
        }


        public async Task<Queue<IHttpRequest>> Get()
        {
            try
            {
                var requests = await _akavacheCache.GetString("HTTP_REQUESTS");
                if (requests.IsNullOrEmpty())
                    return new Queue<IHttpRequest>();

                var httpRequests = JsonConvert.DeserializeObject<List<IHttpRequest>>(requests, _jsonSettings);

                // Sorting by CreationTicks gives oldest-first order, whatever order the list was
                // stored in.
                return httpRequests == null ? new Queue<IHttpRequest>() : httpRequests.OrderBy(x => x.CreationTicks).ToQueue();
            }
            catch (Exception)
            {
                // Any failure while reading or deserializing drops the stored string, so later
                // reads start from an empty queue instead of failing again.
                await _akavacheCache.InvalidateString("HTTP_REQUESTS");
                return new Queue<IHttpRequest>();
            }
        }


        public async Task Set(Queue<IHttpRequest> requests)
        {
            // A null queue leaves the stored string unchanged.
            if (requests == null)
                return;

            var requestsSerialized = JsonConvert.SerializeObject(requests.ToList(), _jsonSettings);

            if (requestsSerialized.IsNullOrEmpty())
                return;

            await _akavacheCache.InsertString("HTTP_REQUESTS", requestsSerialized);
        }
    }
}
