/*
 * Serves both as the SQLite row for an invoice and as its JSON shape, through the JsonProperty
 * name on each column. The JSON key client_id fills CustomerId, and the customer and intervention
 * ids are indexed for lookups by either.
 */
using Velvivio.Model.Cache;
using Newtonsoft.Json;
using SQLite;
using System;

namespace Velvivio.Model.Invoice.Raw
{
    public class InvoiceRaw: SQLiteObject
    {
        [JsonProperty("invoice_id")]
        [PrimaryKey, Indexed]
        public string Id { get; set; }

        [JsonProperty("creation_date")]
        public DateTimeOffset CreationDate { get; set; }

        [JsonProperty("client_id")]
        [Indexed]
        public string CustomerId { get; set; }

        [JsonProperty("intervention_id")]
        [Indexed]
        public string InterventionId { get; set; }

        [JsonProperty("type")]
        public string Type { get; set; }

        [JsonProperty("status")]
        public string Status { get; set; }

        [JsonProperty("invoice_number")]
        public string InvoiceNumber { get; set; }

        [JsonProperty("comment")]
        public string Comment { get; set; }

        [JsonProperty("payment_method")]
        public string PaymentMethod { get; set; }

        /// <summary>
        /// Nullable, so a missing or null date stays null instead of defaulting to the minimum
        /// DateTimeOffset.
        /// </summary>
        [JsonProperty("archive_date")]
        public DateTimeOffset? ArchiveDate { get; set; }

        [JsonProperty("reopen_date")]
        public DateTimeOffset? ReopenDate { get; set; }
    }
}
