/*
 * Pairs an item type with an optional associated id, both mutable, and hands JSON conversion to
 * InvoiceItemTypeJson.
 */
using Velvivio.Model.Invoice.ItemType.Json;
using System;

namespace Velvivio.Model.Invoice.ItemType
{
    public class InvoiceItemType : IInvoiceItemType
    {
        public InvoiceItemType(InvoiceItemTypeEnum itemType, Guid? itemTypeAssocId)
        {
            ItemType = itemType;
            ItemTypeAssocId = itemTypeAssocId;
        }

        public InvoiceItemTypeEnum ItemType { get; set; }

        public Guid? ItemTypeAssocId { get; set; }

        public InvoiceItemTypeJson ToJson()
        {
            return InvoiceItemTypeJson.ToJson(this);
        }
    }
}
