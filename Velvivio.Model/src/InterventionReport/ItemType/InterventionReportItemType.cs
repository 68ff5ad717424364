/*
 * Pairs an item kind with the optional Guid of an associated record. ToJson delegates to
 * InterventionReportItemTypeJson.
 */
using System;
using Velvivio.Model.InterventionReport.ItemType.Json;

namespace Velvivio.Model.InterventionReport.ItemType
{
    public class InterventionReportItemType : IInterventionReportItemType
    {
        public InterventionReportItemType(InterventionReportItemTypeEnum itemType, Guid? itemTypeAssocId)
        {
            ItemType = itemType;

            ItemTypeAssocId = itemTypeAssocId;
        }

        public InterventionReportItemTypeEnum ItemType { get; set; }

        /// <summary>
        /// Null means there is no associated record. It becomes null in the JSON payload but an
        /// empty string in InterventionReportItem.ToRaw.
        /// </summary>
        public Guid? ItemTypeAssocId { get; set; }

        public InterventionReportItemTypeJson ToJson()
        {
            return InterventionReportItemTypeJson.ToJson(this);
        }
    }
}
