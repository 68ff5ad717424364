/*
 * Converts between InterventionReportItemTypeEnum and the snake_case codes used in JSON and the
 * cache, and maps each type to an icon class name. AsString and ToEnum are inverses for the five
 * named types. Unknown, or any value outside those five, maps to an empty string. Any unrecognised
 * string maps back to Unknown, so Unknown round-trips as "" and back to Unknown. Index conversion
 * and the Types list both go through one shared EnumHelper instance.
 */
using System.Collections.Generic;
using Velvivio.Toolkit.Enum;

namespace Velvivio.Model.InterventionReport.ItemType
{
    public static class InterventionReportItemTypeHelper
    {
        private const string LaborPrice = "labor_price";
        private const string Part = "part";
        private const string TravelPackage = "travel_package";
        private const string Comment = "comment";
        private const string ServiceDelivery = "service_delivery";

        /// <summary>
        /// The predicate passed here selects Unknown. ConvertIndexToEnum and Types share this
        /// single instance, so they share its handling of that value.
        /// </summary>
        private static readonly EnumHelper<InterventionReportItemTypeEnum> EnumHelper = new EnumHelper<InterventionReportItemTypeEnum>(
            x => x == InterventionReportItemTypeEnum.Unknown);

        /// <summary>
        /// Example: Part gives "part", and ToEnum("part") returns Part. Unknown falls to the
        /// default branch and gives "".
        /// </summary>
        public static string AsString(this InterventionReportItemTypeEnum type)
        {
            switch (type)
            {
                case InterventionReportItemTypeEnum.LaborPrice:
                    return LaborPrice;
                case InterventionReportItemTypeEnum.Part:
                    return Part;
                case InterventionReportItemTypeEnum.TravelPackage:
                    return TravelPackage;
                case InterventionReportItemTypeEnum.Comment:
                    return Comment;
                case InterventionReportItemTypeEnum.ServiceDelivery:
                    return ServiceDelivery;
                default: return string.Empty;
            }
        }

        /// <summary>
        /// Matching is exact and case-sensitive. "Part" or " part" returns Unknown, and a null
        /// string also reaches the default branch.
        /// </summary>
        public static InterventionReportItemTypeEnum ToEnum(string type)
        {
            switch (type)
            {
                case LaborPrice:
                    return InterventionReportItemTypeEnum.LaborPrice;
                case Part:
                    return InterventionReportItemTypeEnum.Part;
                case TravelPackage:
                    return InterventionReportItemTypeEnum.TravelPackage;
                case Comment:
                    return InterventionReportItemTypeEnum.Comment;
                case ServiceDelivery:
                    return InterventionReportItemTypeEnum.ServiceDelivery;
                default:
                    return InterventionReportItemTypeEnum.Unknown;
            }
        }

        /// <summary>
        /// The result depends entirely on the shared EnumHelper configured above.
        /// </summary>
        public static InterventionReportItemTypeEnum ConvertIndexToEnum(int index)
        {
            return EnumHelper.ConvertIndexToEnum(index);
        }

        /// <summary>
        /// Unknown returns an empty string here, just as it does in AsString.
        /// </summary>
        public static string GetIcon(this InterventionReportItemTypeEnum service)
        {
            switch (service)
            {
                case InterventionReportItemTypeEnum.LaborPrice:
                    return "fa-clock-o";
                case InterventionReportItemTypeEnum.Part:
                    return "fa-wrench";
                case InterventionReportItemTypeEnum.TravelPackage:
                    return "fa-truck";
                case InterventionReportItemTypeEnum.Comment:
                    return "fa-comment";
                case InterventionReportItemTypeEnum.ServiceDelivery:
                    return "fa-cogs";
                default:
                    return "";
            }
        }

        /// <summary>
        /// Being expression-bodied, the list is requested from EnumHelper again on every access.
        /// </summary>
        public static IList<string> Types => EnumHelper.ToList();
    }
}
