/*
 * Refresh trigger kinds for scheduled tasks; Expired is first and so is the default.
 */
namespace Velvivio.Model.Planning
{
    public enum ScheduledTaskRefreshTypeEnum
    {
        Expired,
        Manual,
        Notify,
        Focus,
        DateSelected,
        Search,
        CacheUpdated,
        Connect
    }
}
