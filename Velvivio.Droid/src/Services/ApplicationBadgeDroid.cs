using Badge.Plugin;
using Velvivio.Toolkit.UserMessage.ApplicationBadge;

namespace Velvivio.Droid.Services
{
    /// <summary>
    /// Represents the implementation of <see cref="IApplicationBadgeService"/> for platform Android
    /// </summary>
    public class ApplicationBadgeDroid : IApplicationBadgeService
    {
        /// <summary>
        /// Sets the icon badge number.
        /// </summary>
        /// <param name="badgeNumber">Badge count of the application icon</param>
        public void SetBadge(int badgeNumber)
        {
            // Launchers without badge support throw, and that case is swallowed so callers need no
            // platform check.
            try
            {
                // Zero and negative counts both clear the badge instead of passing a non-positive
                // number to the plugin.
                if (badgeNumber <= 0)
                {
                    CrossBadge.Current.ClearBadge();
                }
                else
                {
                    CrossBadge.Current.SetBadge(badgeNumber);
                }
            }
            catch (BadgesNotSupportedException)
            {
                // Badge not supported, no need to log or do anything.
            }
        }
    }
}
