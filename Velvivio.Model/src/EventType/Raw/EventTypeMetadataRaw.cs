/*
 * SQLite record of when event types were last updated. The fixed METADATA key makes every instance
 * target the same single row.
 */
using Velvivio.Model.Cache;
using SQLite;
using System;

namespace Velvivio.Model.EventType.Raw
{
    public class EventTypeMetadataRaw : SQLiteObject, IMetadata
    {
        public EventTypeMetadataRaw() => Id = "METADATA";

        [PrimaryKey]
        public string Id { get; set; }

        public DateTimeOffset LastUpdated { get; set; }
    }
}
