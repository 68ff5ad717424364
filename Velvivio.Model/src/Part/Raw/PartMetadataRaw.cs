/*
 * Records when part data was last updated, as a SQLite row whose primary key the constructor sets
 * to "METADATA".
 */
using Velvivio.Model.Cache;
using SQLite;
using System;

namespace Velvivio.Model.Part.Raw
{
    public class PartMetadataRaw : SQLiteObject, IMetadata
    {
        public PartMetadataRaw()
        {
            Id = "METADATA";
        }

        [PrimaryKey]
        public string Id { get; set; }
        public DateTimeOffset LastUpdated { get; set; }
    }
}
