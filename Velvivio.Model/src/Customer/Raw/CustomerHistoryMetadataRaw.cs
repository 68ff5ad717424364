/*
 * SQLite row holding the last update time of the cached customer history. Its key is always
 * "METADATA", so at most one row exists.
 */
using System;
using Velvivio.Model.Cache;
using SQLite;

namespace Velvivio.Model.Customer.Raw
{
    public class CustomerHistoryMetadataRaw : SQLiteObject, IMetadata
    {
        public CustomerHistoryMetadataRaw()
        {
            Id = "METADATA";
        }

        [PrimaryKey] 
        public string Id { get; set; }
        public DateTimeOffset LastUpdated { get; set; }
    }
}
