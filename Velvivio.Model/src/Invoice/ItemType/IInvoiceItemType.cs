/*
 * Describes an invoice line's kind as an enum plus an optional associated id, and lists the kinds.
 */
using System.ComponentModel.DataAnnotations;
using Velvivio.Model.Invoice.ItemType.Json;
using Velvivio.Toolkit.Attributes;

namespace Velvivio.Model.Invoice.ItemType
{
    public interface IInvoiceItemType
    {
        InvoiceItemTypeEnum ItemType { get; set; }
        System.Guid? ItemTypeAssocId { get; set; }

        InvoiceItemTypeJson ToJson();
    }

    /// <summary>
    /// Unknown (0) through ServiceDelivery (5) have the same names and order as
    /// InterventionReportItemTypeEnum. Discount (6) exists only here, so no report line kind shares
    /// its number.
    /// </summary>
    public enum InvoiceItemTypeEnum
    {
        [Localized("Unknown")]
        Unknown,

        [Localized("Part")]
        Part,

        [Localized("LaborPrice")]
        LaborPrice,

        [Localized("TravelPackage")]
        TravelPackage,

        [Localized("Comment")]
        Comment,

        [Localized("ServiceDelivery")]
        ServiceDelivery,

        [Localized("Discount")]
        Discount
    }
}
