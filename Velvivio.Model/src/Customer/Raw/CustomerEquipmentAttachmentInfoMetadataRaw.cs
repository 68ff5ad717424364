/*
 * SQLite row recording when the cached equipment attachments were last updated. The constructor
 * fixes the primary key to "METADATA", so the table holds at most one such row.
 */
using System;
using Velvivio.Model.Cache;
using SQLite;

namespace Velvivio.Model.Customer.Raw
{
    public class CustomerEquipmentAttachmentInfoMetadataRaw : SQLiteObject, IMetadata
    {
        public CustomerEquipmentAttachmentInfoMetadataRaw()
        {
            Id = "METADATA";
        }

        [PrimaryKey] public string Id { get; set; }
        public DateTimeOffset LastUpdated { get; set; }
    }
}
