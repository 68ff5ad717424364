/*
 * SQLite row recording when cached appointments were last updated; every instance gets the same
 * fixed key, so at most one row exists.
 */
using System;
using Velvivio.Model.Cache;
using SQLite;

namespace Velvivio.Model.Appointment.Raw
{
    public class AppointmentMetadataRaw : SQLiteObject, IMetadata
    {
        public AppointmentMetadataRaw()
        {
            Id = "METADATA";
        }

        [PrimaryKey] public string Id { get; set; }
        public DateTimeOffset LastUpdated { get; set; }
    }
}
