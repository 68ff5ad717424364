/*
 * SQLite row holding a last-updated time, keyed by the fixed "METADATA" id that every instance
 * receives, so the table keeps one row.
 */
using System;
using Velvivio.Model.Cache;
using SQLite;

namespace Velvivio.Model.Catalog.Raw
{
    public class PartPictureInfoMetadataRaw : SQLiteObject, IMetadata
    {
        public PartPictureInfoMetadataRaw()
        {
            Id = "METADATA";
        }

        [PrimaryKey]
        public string Id { get; set; }

        public DateTimeOffset LastUpdated { get; set; }
    }
}
