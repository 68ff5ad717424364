/*
 * Cached SQLite row for one entry in a customer's history, read from JSON and keyed by its history
 * item id. The entry carries free-text type, title and status, and several indexed ids linking it
 * to other records and to an invoice or intervention report.
 */
using System;
using Velvivio.Model.Cache;
using Newtonsoft.Json;
using SQLite;

namespace Velvivio.Model.Customer.Raw
{
    public class CustomerHistoryRaw : SQLiteObject
    {
        /// <summary>
        /// The primary key comes from "client_history_item_id", while the JSON "id" is stored
        /// separately in ItemId, so the two are not interchangeable.
        /// </summary>
        [JsonProperty("client_history_item_id"), PrimaryKey, Indexed]
        public string Id { get; set; }

        [JsonProperty("client_id"), Indexed]
        public string ClientId { get; set; }

        [JsonProperty("date")]
        public DateTimeOffset Date { get; set; }
        
        [JsonProperty("type")]
        public string Type { get; set; }
        
        [JsonProperty("title")]
        public string Title { get; set; }

        [JsonProperty("repairman_name")]
        public string RepairmanName { get; set; }

        [JsonProperty("display_id")]
        public string DisplayId { get; set; }

        [JsonProperty("status")]
        public string Status { get; set; }

        [JsonProperty("description")]
        public string Description { get; set; }

        [JsonProperty("id"), Indexed]
        public string ItemId { get; set; }

        [JsonProperty("link_id"), Indexed]
        public string LinkId { get; set; }

        [JsonProperty("client_link_id"), Indexed]
        public string ClientLinkId { get; set; }

        [JsonProperty("client_link_details"), Indexed]
        public string ClientLinkDetails { get; set; }

        [JsonProperty("invoice_id"), Indexed]
        public string InvoiceId { get; set; }

        [JsonProperty("intervention_report_id"), Indexed]
        public string InterventionReportId { get; set; }

        /// <summary>
        /// The elapsed time, amount and reopen date are nullable and stay null when the JSON omits
        /// them.
        /// </summary>
        [JsonProperty("elapsed_time")] 
        public double? ElapsedTime { get; set; }
        
        [JsonProperty("amount")]
        public float? Amount { get; set; }
        
        [JsonProperty("reopen_date")]
        public DateTimeOffset? ReopenDate { get; set; }
    }
}
