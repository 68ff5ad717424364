/*
 * Formats floats for display in the configured culture, parses invariant-culture text to float,
 * and rounds a time value up to a step. The rounding then subtracts an offered amount and applies
 * a floor. RoundTimeSpent builds its result in a lambda that ApplyMinimumTimeSpent evaluates and
 * clamps.
 */
using System;
using System.Globalization;

using Velvivio.Resource;

namespace Velvivio.Toolkit.Extensions
{
    public static class FloatExtension
    {
        public static string ToHumanReadable(this float value, string currencySymbol)
        {
            // "#,0.##" groups thousands and keeps up to two decimals with trailing zeros dropped,
            // so 1234.5 gives 1,234.5 in a culture that groups with commas. Non-breaking spaces
            // are turned into normal spaces.
            return value.ToString("#,0.## " + currencySymbol, Configuration.CurrentCulture)
                        .Replace("\u00A0", " ");
        }

        public static string ToHumanReadable(this float value)
        {
            return value.ToString("#,0.##", Configuration.CurrentCulture)
                        .Replace("\u00A0", " ");
        }

        /// <summary>
        /// Null, empty or unparsable text gives 0. The invariant culture makes a dot the decimal
        /// separator, so "3.5" gives 3.5 whatever the device culture.
        /// </summary>
        public static float ConvertToFloat(this string s)
        {
            if (s.IsNullOrEmpty())
            {
                return 0f;
            }
            else
            {
                bool result = float.TryParse(s, NumberStyles.Float, CultureInfo.InvariantCulture, out var val);

                return result ? val : 0f;
            }
        }

        /// <summary>
        /// The fraction is dropped first. A value not on a step of roundedValue goes up to the next
        /// step, while an exact step stays; roundedValueOffered is then subtracted, never going
        /// below 0, and the result is raised to minimumTimeSpent. E.g. 37.6 with step 15, offered
        /// 10 and minimum 15: 37 % 15 = 7, so it rounds up to 45, and minus 10 gives 35. A step of
        /// 0 or less skips rounding.
        /// </summary>
        public static float RoundTimeSpent(this float timeSpent, int roundedValue, int roundedValueOffered, int minimumTimeSpent)
        {
            var timeSpentTruncated = (int)Math.Floor(timeSpent);
            var modulo = roundedValue > 0 ? timeSpentTruncated % roundedValue : 0;
            var roundedUpValue = timeSpentTruncated - modulo + roundedValue;

            return ApplyMinimumTimeSpent(() => modulo == 0
                                            ? roundedValueOffered != 0
                                                ? timeSpentTruncated <= roundedValueOffered
                                                    ? 0
                                                    : timeSpentTruncated - roundedValueOffered
                                                : timeSpentTruncated
                                            : roundedValueOffered != 0
                                                ? roundedUpValue <= roundedValueOffered
                                                    ? 0
                                                    : roundedUpValue - roundedValueOffered
                                                : roundedUpValue,
                                         minimumTimeSpent);
        }

        /// <summary>
        /// Calls the lambda and returns minimumValue when the result is below it, so the floor
        /// still applies after the offered amount has brought the time to 0.
        /// </summary>
        private static float ApplyMinimumTimeSpent(Func<float> funcRoundValue, int minimumValue) => funcRoundValue() < minimumValue
                                                                                                    ? minimumValue
                                                                                                    : funcRoundValue();
    }
}
