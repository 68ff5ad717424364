/*
 * SQLite record of when events were last updated. The constructor fixes the key to METADATA, so
 * every instance addresses the same single row.
 */
using Velvivio.Model.Cache;
using SQLite;
using System;

namespace Velvivio.Model.Event.Raw
{
    public class EventMetadataRaw : SQLiteObject, IMetadata
    {
        public EventMetadataRaw() => Id = "METADATA";

        [PrimaryKey]
        public string Id { get; set; }

        public DateTimeOffset LastUpdated { get; set; }
    }
}
