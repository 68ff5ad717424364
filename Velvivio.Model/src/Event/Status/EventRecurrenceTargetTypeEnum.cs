/*
 * Scope of a change within a recurring series: OnlyHim, HimAndAllFollowing or WholeSeries.
 */
namespace Velvivio.Model.Event.Status
{
    public enum EventRecurrenceTargetTypeEnum
    {
        OnlyHim = 0,
        HimAndAllFollowing = 1,
        WholeSeries = 2
    }
}
