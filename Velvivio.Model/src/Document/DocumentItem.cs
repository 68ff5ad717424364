/*
 * Holds one line of a document: its line number, date, item type with an associated id,
 * designation, unit price and tax rate, plus a flag marking the line as calculated. The
 * constructor sets every property, and all of them stay settable afterward.
 */
using System;

namespace Velvivio.Model.Document
{
    public class DocumentItem : IDocumentItem
    {
        /// <summary>
        /// When callers leave out isCalculated, it defaults to false.
        /// </summary>
        public DocumentItem(Guid documentItemId, int lineNumber, DateTime date, string itemType, Guid itemTypeAssocId, string designation, double unitPrice, double taxRate, bool isCalculated = false)
        {
            DocumentItemId = documentItemId;
            LineNumber = lineNumber;
            Date = date;
            ItemType = itemType;
            ItemTypeAssocId = itemTypeAssocId;
            Designation = designation;
            UnitPrice = unitPrice;
            TaxRate = taxRate;
            IsCalculated = isCalculated;
        }

        public Guid DocumentItemId { get; set; }

        public int LineNumber { get; set; }

        public DateTime Date { get; set; }

        public string ItemType { get; set; }

        public Guid ItemTypeAssocId { get; set; }

        public string Designation { get; set; }

        public double UnitPrice { get; set; }

        public double TaxRate { get; set; }

        public bool IsCalculated { get; set; }
    }
}
