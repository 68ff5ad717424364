/*
 * A priced document line with a unit price and a tax rate. DocumentItemId can only be written, and
 * IsCalculated can be changed.
 */
using System;

namespace Velvivio.Model.Document
{
    public interface IDocumentItem
    {
        Guid DocumentItemId { set; }

        string ItemType { get; }

        Guid ItemTypeAssocId { get; }

        string Designation { get; }

        double UnitPrice { get; }

        double TaxRate { get; }

        bool IsCalculated { get; set; }
    }
}
