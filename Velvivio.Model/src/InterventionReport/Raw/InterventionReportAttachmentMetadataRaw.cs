/*
 * SQLite row recording when intervention report attachments were last updated. The constructor
 * sets the fixed key METADATA, so every instance addresses the same row.
 */
using System;
using SQLite;
using Velvivio.Model.Cache;

namespace Velvivio.Model.InterventionReport.Raw
{
    public class InterventionReportAttachmentMetadataRaw : SQLiteObject, IMetadata
    {
        public InterventionReportAttachmentMetadataRaw()
        {
            Id = "METADATA";
        }

        [PrimaryKey]
        public string Id { get; set; }
        public DateTimeOffset LastUpdated { get; set; }
    }
}
