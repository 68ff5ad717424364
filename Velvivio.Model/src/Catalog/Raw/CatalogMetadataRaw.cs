/*
 * SQLite row with a last-updated time; the fixed "METADATA" key given to each instance keeps the
 * table to a single row.
 */
using System;
using Velvivio.Model.Cache;
using SQLite;

namespace Velvivio.Model.Catalog.Raw
{
    public class CatalogMetadataRaw : SQLiteObject, IMetadata
    {
        public CatalogMetadataRaw()
        {
            Id = "METADATA";
        }

        [PrimaryKey]
        public string Id { get; set; }

        public DateTimeOffset LastUpdated { get; set; }
    }
}
