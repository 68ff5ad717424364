/*
 * SQLite row that holds the LastUpdated time for deleted-row data. The constructor fixes the
 * primary key to "METADATA" for every instance.
 */
using System;
using Velvivio.Model.Cache;
using SQLite;

namespace Velvivio.Model.Data.Raw
{
    public class DeletedRowMetadataRaw : SQLiteObject, IMetadata
    {
        public DeletedRowMetadataRaw()
        {
            Id = "METADATA";
        }

        [PrimaryKey]
        public string Id { get; set; }

        public DateTimeOffset LastUpdated { get; set; }
    }
}
