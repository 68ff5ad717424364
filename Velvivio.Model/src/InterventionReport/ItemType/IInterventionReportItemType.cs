/*
 * Describes an intervention report line's kind as an enum plus an optional associated id, and
 * lists the kinds.
 */
using System.ComponentModel.DataAnnotations;
using Velvivio.Model.InterventionReport.ItemType.Json;
using Velvivio.Toolkit.Attributes;

namespace Velvivio.Model.InterventionReport.ItemType
{
    public interface IInterventionReportItemType
    {
        InterventionReportItemTypeEnum ItemType { get; set; }
        System.Guid? ItemTypeAssocId { get; set; }

        InterventionReportItemTypeJson ToJson();
    }

    /// <summary>
    /// Unknown is first, so it is the default (0). Each member's Localized key equals its name, and
    /// the order matches the first six InvoiceItemTypeEnum members.
    /// </summary>
    public enum InterventionReportItemTypeEnum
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
        ServiceDelivery
    }
}
