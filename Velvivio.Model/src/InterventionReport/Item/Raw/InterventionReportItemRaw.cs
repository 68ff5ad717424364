/*
 * SQLite row for one cached item, with everything flattened to scalar columns. Ids and the item
 * type are strings. The report id and the line number are indexed.
 */
using System;
using Velvivio.Model.Cache;
using SQLite;

namespace Velvivio.Model.InterventionReport.Item.Raw
{
    public class InterventionReportItemRaw : SQLiteObject
    {
        [PrimaryKey, Indexed]
        public string Id { get; set; }
        [Indexed]
        public string InterventionReportId { get; set; }
        [Indexed]
        public int LineNumber { get; set; }
        public DateTimeOffset Date { get; set; }
        public string ItemType { get; set; }
        public string ItemTypeAssocId { get; set; }
        public string Designation { get; set; }
        public float Quantity { get; set; }
        /// <summary>
        /// Creator, Modifier and Validator hold serialized JSON of the summary raw objects, or null
        /// when absent.
        /// </summary>
        public string Creator { get; set; }
        public string Modifier { get; set; }
        public string Validator { get; set; }
    }
}
