/*
 * SQLite row holding the last update time of the cached equipment categories. The constructor
 * fixes the primary key to "METADATA", allowing at most one row.
 */
using System;
using Velvivio.Model.Cache;
using SQLite;

namespace Velvivio.Model.Customer.Raw
{
    public class CustomerEquipmentCategoryInfoMetadataRaw : SQLiteObject, IMetadata
    {
        public CustomerEquipmentCategoryInfoMetadataRaw()
        {
            Id = "METADATA";
        }

        [PrimaryKey] 
        public string Id { get; set; }
        public DateTimeOffset LastUpdated { get; set; }
    }
}
