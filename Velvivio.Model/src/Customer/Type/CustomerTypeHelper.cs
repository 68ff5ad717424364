/*
 * Converts CustomerTypeEnum to and from its stored strings "regular" and "company". Only exact,
 * case-sensitive matches decode; "Company" or any other text gives Unknown, and Unknown encodes as
 * "". Index conversion and the list of type names both go through one shared EnumHelper, built
 * with a predicate that matches Unknown.
 */
using System.Collections.Generic;
using Velvivio.Toolkit.Enum;
using Velvivio.Toolkit.Extensions;

namespace Velvivio.Model.Customer.Type
{
    public static class CustomerTypeHelper
    {
        private const string Regular = "regular";
        private const string Company = "company";

        private static readonly EnumHelper<CustomerTypeEnum> EnumHelper =
            new EnumHelper<CustomerTypeEnum>(x => x is CustomerTypeEnum.Unknown);

        public static string AsString(this CustomerTypeEnum type)
        {
            return
                type is CustomerTypeEnum.Company ? Company :
                type is CustomerTypeEnum.Regular ? Regular :
                string.Empty;
        }

        public static CustomerTypeEnum ToEnum(string type)
        {
            return
                type == Regular ? CustomerTypeEnum.Regular :
                type == Company ? CustomerTypeEnum.Company :
                CustomerTypeEnum.Unknown;
        }

        public static CustomerTypeEnum ConvertIndexToEnum(int index)
        {
            return EnumHelper.ConvertIndexToEnum(index);
        }

        public static IList<string> Types => EnumHelper.ToList();
    }
}
