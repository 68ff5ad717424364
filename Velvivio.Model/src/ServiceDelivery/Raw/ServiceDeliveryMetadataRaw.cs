/*
 * A single SQLite row that records when service delivery data was last updated; the constructor
 * sets its primary key to "METADATA".
 */
using Velvivio.Model.Cache;
using SQLite;
using System;

namespace Velvivio.Model.ServiceDelivery.Raw
{
    public class ServiceDeliveryMetadataRaw : SQLiteObject, IMetadata
    {
        public ServiceDeliveryMetadataRaw()
        {
            Id = "METADATA";
        }

        [PrimaryKey]
        public string Id { get; set; }
        public DateTimeOffset LastUpdated { get; set; }
    }
}
