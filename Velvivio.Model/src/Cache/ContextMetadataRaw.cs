/*
 * SQLite row for context metadata plus a last cleaning time; each new instance gets the fixed key
 * "METADATA", so the table can hold only one such row.
 */
using System;
using SQLite;

namespace Velvivio.Model.Cache
{
    public class ContextMetadataRaw : SQLiteObject, IContextMetadata
    {
        public ContextMetadataRaw()
        {
            Id = "METADATA";
        }

        [PrimaryKey]
        public string Id { get; set; }

        public string Username { get; set; }

        public string Server { get; set; }

        public DateTime LastCleaning { get; set; }
    }
}
