/*
 * Lists event types from the local event type cache, keeping only those with IsDisplayedOnMobile
 * set and turning each raw row into an EventTypeModel through BuildEventType.
 */
using Velvivio.DataSource.Cache.EventType;
using Velvivio.Model.EventType;
using Velvivio.Model.EventType.Raw;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace Velvivio.Service.EventType
{
    public class EventTypeService : IEventTypeService
    {
        private readonly IEventTypeCache _eventTypeCache;

        public EventTypeService(IEventTypeCache eventTypeCache)
        {
            _eventTypeCache = eventTypeCache;
        }

        public async Task<IList<IEventType>> GetAll()
        {
            // The filter, a Name selector and the builder are handed together to the cache's
            // Select.
            return await _eventTypeCache.Select(x => x.IsDisplayedOnMobile,
                                                x => x.Name,
                                                BuildEventType).ConfigureAwait(false);
        }

        private IEventType BuildEventType(EventTypeRaw eventTypeRaw)
        {
            // Guid.Parse throws FormatException when a cached Id is not a valid GUID.
            return new EventTypeModel(Guid.Parse(eventTypeRaw.Id),
                                      eventTypeRaw.Name,
                                      eventTypeRaw.Color,
                                      eventTypeRaw.IsDisplayedOnMobile);
        }
    }
}
