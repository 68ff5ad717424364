/*
 * Refreshes the local event-type cache from a paged server request. UpdateCache drives the
 * recursive InternalUpdateCache from page 1, which returns a combined success flag, the latest
 * updated date and the JSON entries of every page fetched. The entries are converted with ToRaw at
 * insert time, and UpdateMetadataCache is called with the date only when every page succeeded.
 */
#region

using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Velvivio.DataSource.Cache.EventType;
using Velvivio.DataSource.EventType;
using Velvivio.Service.Settings;

#endregion

namespace Velvivio.Service.Cache.EventType
{
    public class EventTypeCacheService : CacheServiceBase<Model.EventType.Raw.EventTypeMetadataRaw>,
        IEventTypeCacheService
    {
        private readonly IEventTypeRequest _eventTypeRequest;
        private readonly IEventTypeCache _eventTypeCache;

        public EventTypeCacheService(IEventTypeRequest eventTypeRequest,
            IEventTypeCache eventTypeCache,
            ISettingsService settingsService)
            : base(eventTypeCache, settingsService)
        {
            _eventTypeRequest = eventTypeRequest;
            _eventTypeCache = eventTypeCache;
        }

        protected override async Task<bool> UpdateCache(Uri serverUri, DateTime fromDate)
        {
            var (isSuccess, latestUpdatedDate, eventTypes) = await InternalUpdateCache(serverUri, 1, fromDate);

            // Select is deferred LINQ, so ToRaw runs as the combined sequence is enumerated. When
            // page 1 fails the sequence is empty and nothing is converted.
            await _eventTypeCache.Insert(eventTypes.Select(e => e.ToRaw()));

            if (isSuccess)
            {
                await UpdateMetadataCache(latestUpdatedDate);
            }

            return isSuccess;
        }

        private async Task<Tuple<bool, string, IEnumerable<Model.EventType.Json.EventTypeJson>>>
            InternalUpdateCache(Uri serverUri,
                int page,
                DateTime fromDate)
        {
            var result = await _eventTypeRequest.Get(serverUri, page, fromDate);

            if (result.IsLeft)
            {
                return Tuple.Create(false, string.Empty, Enumerable.Empty<Model.EventType.Json.EventTypeJson>());
            }

            var data = result.R;
            var dataTmp = Tuple.Create(true, data.LatestUpdatedDate, data.Entries.AsEnumerable());

            if (page < data.TotalPages)
            {
                var dataNext = await InternalUpdateCache(serverUri, page + 1, fromDate);

                // Example with TotalPages 2 and both pages succeeding: the result is (true, page
                // 2's date, page 1 entries followed by page 2 entries). If page 2 fails, the
                // result becomes (false, empty string, page 1 entries).
                return Tuple.Create(dataNext.Item1 && dataTmp.Item1,
                    dataNext.Item2, 
                    dataTmp.Item3.Concat(dataNext.Item3));
            }
                
            return dataTmp;
        }
    }
}
