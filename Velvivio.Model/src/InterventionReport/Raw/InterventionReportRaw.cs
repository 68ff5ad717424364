/*
 * Cache row for a report that doubles as a JSON type. The SQLite attributes define the table, and
 * the JsonProperty names let responses such as InterventionReportValidateAvailableJson deserialize
 * straight into it. Dates are DateTimeOffset, and the archive and reopen dates may be null.
 */
using System;
using Velvivio.Model.Cache;
using Newtonsoft.Json;
using SQLite;

namespace Velvivio.Model.InterventionReport.Raw
{
    public class InterventionReportRaw : SQLiteObject
    {
        [JsonProperty("intervention_report_id")]
        [PrimaryKey, Indexed]
        public string Id { get; set; }
        [JsonProperty("creation_date")]
        public DateTimeOffset CreationDate { get; set; }
        [JsonProperty("intervention_id")]
        [Indexed]
        public string InterventionId { get; set; }
        [JsonProperty("intervention_report_number")]
        public string InterventionReportNumber { get; set; }
        [JsonProperty("comment")]
        public string Comment { get; set; }
        [JsonProperty("is_validated")]
        public bool IsValidated { get; set; }
        /// <summary>
        /// Nullable columns: a report with no archive or reopen date stores null rather than a
        /// placeholder date.
        /// </summary>
        [JsonProperty("archive_date")]
        public DateTimeOffset? ArchiveDate { get; set; }
        [JsonProperty("reopen_date")]
        public DateTimeOffset? ReopenDate { get; set; }
    }
}
