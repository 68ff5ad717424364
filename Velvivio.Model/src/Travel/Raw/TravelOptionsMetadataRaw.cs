/*
 * SQLite metadata row holding a last-updated timestamp for travel options. Its constructor gives
 * every instance one fixed default primary key.
 */
using Velvivio.Model.Cache;
using SQLite;
using System;

namespace Velvivio.Model.Travel.Raw
{
    public class TravelOptionsMetadataRaw : SQLiteObject, IMetadata
    {
        public TravelOptionsMetadataRaw() => Id = "METADATA";


        [PrimaryKey]
        public string Id { get; set; }
        public DateTimeOffset LastUpdated { get; set; }
    }
}
