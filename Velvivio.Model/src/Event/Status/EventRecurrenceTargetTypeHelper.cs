/*
 * Turns a recurrence target into its wire string: only_him, him_and_all_following or whole_series.
 * Each string names which occurrences of a recurring event an action applies to.
 */
namespace Velvivio.Model.Event.Status
{
    public static class EventRecurrenceTargetTypeHelper
    {
        private const string OnlyHim = "only_him";
        private const string HimAndAllFollowing = "him_and_all_following";
        private const string WholeSeries = "whole_series";

        /// <summary>
        /// Conversion runs one way only, since no ToEnum exists. Any unlisted value gives an empty
        /// string.
        /// </summary>
        public static string AsString(this EventRecurrenceTargetTypeEnum targetType) =>
            targetType switch
            {
                EventRecurrenceTargetTypeEnum.OnlyHim => OnlyHim,
                EventRecurrenceTargetTypeEnum.HimAndAllFollowing => HimAndAllFollowing,
                EventRecurrenceTargetTypeEnum.WholeSeries => WholeSeries,
                _ => string.Empty
            };
    }
}
