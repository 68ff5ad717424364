/*
 * SQLite row for one report attachment, indexed by its report id.
 * InterventionReportAttachmentConflict.ToRaw produces these rows.
 */
using Velvivio.Model.Cache;
using SQLite;

namespace Velvivio.Model.InterventionReport.Raw
{
    public class InterventionReportAttachmentRaw : SQLiteObject
    {
        [PrimaryKey, Indexed]
        public string Id { get; set; }
        [Indexed]
        public string InterventionReportId { get; set; }
        public string Name { get; set; }
        public string FileExtension { get; set; }
        public string DisplayType { get; set; }
        public bool IsAddedInAppendix { get; set; }
    }
}
