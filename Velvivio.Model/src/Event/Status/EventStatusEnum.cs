/*
 * Event states. No member has the value 2 or 3, so Ended is 4 and Cancelled is 5.
 */
namespace Velvivio.Model.Event.Status
{
    public enum EventStatusEnum
    {
        Unknown = 0,
        Planned = 1,
        Ended = 4,
        Cancelled = 5
    }
}
