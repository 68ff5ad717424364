/*
 * A single SQLite row that records when planning settings were last updated; the constructor sets
 * its primary key to "METADATA".
 */
using Velvivio.Model.Cache;
using SQLite;
using System;

namespace Velvivio.Model.Settings.Raw
{
    public class PlanningSettingsMetadataRaw : SQLiteObject, IMetadata
    {
        public PlanningSettingsMetadataRaw()
        {
            Id = "METADATA";
        }

        [PrimaryKey]
        public string Id { get; set; }
        public DateTimeOffset LastUpdated { get; set; }
    }
}
