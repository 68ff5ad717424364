/*
 * Translates invoice item types between the enum, the snake_case strings used in JSON and SQLite,
 * and icon class names. AsString and ToEnum share the six string constants, so the two stay
 * inverse for every known type. Index conversion and the type list are delegated to an EnumHelper
 * built with a predicate that matches Unknown.
 */
using Velvivio.Toolkit.Enum;
using System.Collections.Generic;

namespace Velvivio.Model.Invoice.ItemType
{
    public static class InvoiceItemTypeHelper
    {
        private const string LaborPrice = "labor_price";
        private const string Part = "part";
        private const string TravelPackage = "travel_package";
        private const string Comment = "comment";
        private const string ServiceDelivery = "service_delivery";
        private const string Discount = "discount";

        private static readonly EnumHelper<InvoiceItemTypeEnum> EnumHelper = new (x => x == InvoiceItemTypeEnum.Unknown);

        /// <summary>
        /// Unknown and any unlisted value give an empty string, which is what gets stored for a
        /// blank line's type.
        /// </summary>
        public static string AsString(this InvoiceItemTypeEnum type)
        {
            return type switch
            {
                InvoiceItemTypeEnum.LaborPrice      => LaborPrice,
                InvoiceItemTypeEnum.Part            => Part,
                InvoiceItemTypeEnum.TravelPackage   => TravelPackage,
                InvoiceItemTypeEnum.Comment         => Comment,
                InvoiceItemTypeEnum.ServiceDelivery => ServiceDelivery,
                InvoiceItemTypeEnum.Discount        => Discount,
                _                                   => string.Empty,
            };
        }

        /// <summary>
        /// Matching is exact and case-sensitive: "part" gives Part, but "Part", null or an empty
        /// string give Unknown, so ToEnum(AsString(Unknown)) is Unknown again.
        /// </summary>
        public static InvoiceItemTypeEnum ToEnum(string type)
        {
            return type switch
            {
                LaborPrice      => InvoiceItemTypeEnum.LaborPrice,
                Part            => InvoiceItemTypeEnum.Part,
                TravelPackage   => InvoiceItemTypeEnum.TravelPackage,
                Comment         => InvoiceItemTypeEnum.Comment,
                ServiceDelivery => InvoiceItemTypeEnum.ServiceDelivery,
                Discount        => InvoiceItemTypeEnum.Discount,
                _               => InvoiceItemTypeEnum.Unknown,
            };
        }

        public static InvoiceItemTypeEnum ConvertIndexToEnum(int index)
        {
            return EnumHelper.ConvertIndexToEnum(index);
        }

        /// <summary>
        /// Unknown gives an empty string, so callers get no icon rather than a default one.
        /// </summary>
        public static string GetIcon(this InvoiceItemTypeEnum service)
        {
            return service switch
            {
                InvoiceItemTypeEnum.LaborPrice      => "fa-clock-o",
                InvoiceItemTypeEnum.Part            => "fa-wrench",
                InvoiceItemTypeEnum.TravelPackage   => "fa-truck",
                InvoiceItemTypeEnum.Comment         => "fa-comment",
                InvoiceItemTypeEnum.ServiceDelivery => "fa-cogs",
                InvoiceItemTypeEnum.Discount        => "fa-gift",
                _                                   => string.Empty,
            };
        }

        /// <summary>
        /// The property is expression-bodied, so EnumHelper.ToList runs again on every read.
        /// </summary>
        public static IList<string> Types => EnumHelper.ToList();
    }
}
