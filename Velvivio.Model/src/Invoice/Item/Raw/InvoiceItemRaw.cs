/*
 * Defines the SQLite row for an invoice line and a metadata record that holds a last-update time.
 */
using System;
using Velvivio.Model.Cache;
using SQLite;
using Newtonsoft.Json;

namespace Velvivio.Model.Invoice.Item.Raw
{
    public class InvoiceItemMetadataRaw : SQLiteObject, IMetadata
    {
        public InvoiceItemMetadataRaw()
        {
            // Every instance built through this constructor gets the same fixed key, so all of
            // them address one metadata row.
            Id = "METADATA";
        }

        [PrimaryKey]
        public string         Id              { get; set; }

        public DateTimeOffset LastUpdated     { get; set; }
    }

    /// <summary>
    /// ItemType holds the AsString text of the type, and the three user fields hold JSON text of
    /// raw summaries or null. InvoiceId and LineNumber are indexed for lookups by invoice and by
    /// line.
    /// </summary>
    public class InvoiceItemRaw: SQLiteObject
    {
        [PrimaryKey, Indexed]
        public string          Id                 { get; set; }

        [Indexed]
        public string          InvoiceId          { get; set; }

        [Indexed]
        public int             LineNumber         { get; set; }

        public string          ItemType           { get; set; }
        public string          ItemTypeAssocId    { get; set; }
        
        public string          Designation        { get; set; }
        public float           Quantity           { get; set; }
        public float           UnitPrice          { get; set; }
        public float           TaxRate            { get; set; }
        
        public string          Creator            { get; set; }
        public string          Modifier           { get; set; }
        public string          Validator          { get; set; }
    }
}
