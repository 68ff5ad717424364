/*
 * SQLite row that holds the custom-field LastUpdated time. The constructor fixes the primary key
 * to "METADATA", so every new instance shares the same key.
 */
using System;
using Velvivio.Model.Cache;
using SQLite;

namespace Velvivio.Model.CustomField.Raw
{
    public class CustomFieldMetadataRaw : SQLiteObject, IMetadata
    {
        public CustomFieldMetadataRaw()
        {
            Id = "METADATA";
        }

        [PrimaryKey]
        public string Id { get; set; }

        public DateTimeOffset LastUpdated { get; set; }
    }
}
