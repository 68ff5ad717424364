/*
 * SQLite row holding the last update time of the cached customer info. Its key is always
 * "METADATA", so at most one row exists.
 */
using System;
using Velvivio.Model.Cache;
using SQLite;

namespace Velvivio.Model.Customer.Raw
{
    public class CustomerInfoMetadataRaw : SQLiteObject, IMetadata
    {
        public CustomerInfoMetadataRaw()
        {
            Id = "METADATA";
        }

        [PrimaryKey] 
        public string Id { get; set; }
        public DateTimeOffset LastUpdated { get; set; }
    }
}
