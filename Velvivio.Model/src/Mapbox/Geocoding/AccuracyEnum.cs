/*
 * Accuracy levels of a Mapbox geocoding result; serializers that honor EnumMemberAttribute map the
 * lowercase strings to these members.
 */
using System.Runtime.Serialization;

namespace Velvivio.Model.Mapbox.Geocoding
{
    // ReSharper disable InconsistentNaming

    public enum AccuracyEnum
    {
        /// <summary>
        /// Has no EnumMember value and, being first, is the default (0).
        /// </summary>
        Unknown,
        [EnumMember(Value = "rooftop")] Rooftop,
        [EnumMember(Value = "parcel")] Parcel,
        [EnumMember(Value = "point")] Point,
        [EnumMember(Value = "interpolated")] Interpolated,
        [EnumMember(Value = "intersection")] Intersection,
        [EnumMember(Value = "approximate")] Approximate,
        [EnumMember(Value = "street")] Street
    }
}
