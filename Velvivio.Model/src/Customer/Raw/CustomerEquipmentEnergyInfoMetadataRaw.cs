/*
 * SQLite row holding the last update time of the cached equipment energies. The constructor fixes
 * the key to "METADATA", allowing at most one row.
 */
using System;
using Velvivio.Model.Cache;
using SQLite;

namespace Velvivio.Model.Customer.Raw
{
    public class CustomerEquipmentEnergyInfoMetadataRaw : SQLiteObject, IMetadata
    {
        public CustomerEquipmentEnergyInfoMetadataRaw()
        {
            Id = "METADATA";
        }

        [PrimaryKey] public string Id { get; set; }
        public DateTimeOffset LastUpdated { get; set; }
    }
}
