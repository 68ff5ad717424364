/*
 * Converts event statuses to and from planned, ended and cancelled. It also sorts statuses into a
 * to-do group and a done group.
 */
namespace Velvivio.Model.Event.Status
{
    public static class EventStatusHelper
    {
        private const string Planned = "planned";
        private const string Ended = "ended";
        private const string Cancelled = "cancelled";

        public static string AsString(this EventStatusEnum status) =>
            status switch
            {
                EventStatusEnum.Planned => Planned,
                EventStatusEnum.Ended => Ended,
                EventStatusEnum.Cancelled => Cancelled,
                _ => string.Empty
            };

        /// <summary>
        /// Matching is exact and case-sensitive, so null or any other string gives Unknown.
        /// </summary>
        public static EventStatusEnum ToEnum(string status) =>
            status switch
            {
                Planned => EventStatusEnum.Planned,
                Ended => EventStatusEnum.Ended,
                Cancelled => EventStatusEnum.Cancelled,
                _ => EventStatusEnum.Unknown
            };

        /// <summary>
        /// Unknown counts as neither to-do nor done. A filter that checks only IsTodo and IsDone
        /// therefore drops Unknown events.
        /// </summary>
        public static bool IsTodo(this EventStatusEnum status) =>
            status == EventStatusEnum.Planned;

        public static bool IsDone(this EventStatusEnum status) =>
            status == EventStatusEnum.Ended || status == EventStatusEnum.Cancelled;
    }
}
