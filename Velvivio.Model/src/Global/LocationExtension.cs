/*
 * Compares two locations axis by axis and treats them as equal when each difference is below
 * float.Epsilon, about 1.4e-45. For ordinary coordinates that means the values must match exactly.
 */
namespace Velvivio.Model.Global
{
    using System;

    public static class LocationExtension
    {
        public static bool ToEquals(this ILocation value1, ILocation value2)
        {
            var difference1 = Math.Abs(value1.Latitude - value2.Latitude);
            var difference2 = Math.Abs(value1.Longitude - value2.Longitude);

            return difference1 < float.Epsilon && 
                   difference2 < float.Epsilon;
        }
    }
}
