/*
 * SQLite metadata row holding a last-updated timestamp for travel packages. Its constructor gives
 * every instance one fixed default primary key.
 */
using Velvivio.Model.Cache;
using SQLite;
using System;

namespace Velvivio.Model.Travel.Raw
{
    public class TravelPackageMetadataRaw : SQLiteObject, IMetadata
    {
        public TravelPackageMetadataRaw() => Id = "METADATA";


        [PrimaryKey]
        public string Id { get; set; }
        public DateTimeOffset LastUpdated { get; set; }
    }
}
