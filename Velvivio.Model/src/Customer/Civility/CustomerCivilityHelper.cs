/*
 * Converts customer civility between the enum and its lowercase string form, and through one
 * shared EnumHelper maps a list index to an enum value and lists the values.
 */
using System.Collections.Generic;
using Velvivio.Toolkit.Enum;

namespace Velvivio.Model.Customer.Civility
{
    public static class CustomerCivilityHelper
    {
        /// <summary>
        /// ToEnum compares against these constants exactly, so changing one changes both what
        /// AsString produces and what ToEnum accepts.
        /// </summary>
        private const string Mr = "mr";

        private const string Mrs = "mrs";

        private const string Ms = "miss";

        private const string MrAndMrs = "mrandmrs";

        private static readonly EnumHelper<CustomerCivilityEnum> EnumHelper = new EnumHelper<CustomerCivilityEnum>(null);

        /// <summary>
        /// Any value without a case here, including NotSpecified, gives an empty string.
        /// </summary>
        public static string AsString(this CustomerCivilityEnum civility)
        {
            switch (civility)
            {
                case CustomerCivilityEnum.Mr: return Mr;
                case CustomerCivilityEnum.MrAndMrs: return MrAndMrs;
                case CustomerCivilityEnum.Mrs: return Mrs;
                case CustomerCivilityEnum.Ms: return Ms;
                default: return string.Empty;
            }
        }

        /// <summary>
        /// Matching is exact and case-sensitive, so "Mr", "MISS" or null all return NotSpecified.
        /// Round trip: ToEnum("miss") is Ms, and Ms.AsString() gives "miss" again.
        /// </summary>
        public static CustomerCivilityEnum ToEnum(string civility)
        {
            switch (civility)
            {
                case Mr: return CustomerCivilityEnum.Mr;
                case MrAndMrs: return CustomerCivilityEnum.MrAndMrs;
                case Mrs: return CustomerCivilityEnum.Mrs;
                case Ms: return CustomerCivilityEnum.Ms;
                default: return CustomerCivilityEnum.NotSpecified;
            }
        }

        public static CustomerCivilityEnum ConvertIndexToEnum(int index)
        {
            return EnumHelper.ConvertIndexToEnum(index);
        }

        public static IList<string> Civilities => EnumHelper.ToList();
    }
}
