/*
 * Single SQLite row holding the time the cached reports were last updated. The constructor gives
 * every instance the same fixed key, so all instances address one row.
 */
using System;
using Velvivio.Model.Cache;
using SQLite;

namespace Velvivio.Model.InterventionReport.Raw
{
    public class InterventionReportMetadataRaw : SQLiteObject, IMetadata
    {
        public InterventionReportMetadataRaw()
        {
            Id = "METADATA"; // only one line/row allowed
        }

        [PrimaryKey]
        public string Id { get; set; }
        public DateTimeOffset LastUpdated { get; set; }
    }
}
