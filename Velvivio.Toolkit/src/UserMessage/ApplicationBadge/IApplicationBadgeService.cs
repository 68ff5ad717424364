/*
 * Sets the application badge to the given number.
 */
namespace Velvivio.Toolkit.UserMessage.ApplicationBadge
{
    public interface IApplicationBadgeService
    {
        void SetBadge(int badgeNumber);
    }
}
