/*
 * Holds a thread-safe flag telling whether the app is in the foreground, starting as true.
 */
namespace Velvivio.Service.Manager
{
    public class ApplicationStateManager : IApplicationStateManager
    {
        private bool _isForeground = true;

        /// <summary>
        /// The lock object is static, so every instance shares one lock.
        /// </summary>
        private static readonly object SyncForeground = new object();

        public bool IsForeground
        {
            get
            {
                lock (SyncForeground)
                {
                    return _isForeground;
                }
            }

            set
            {
                lock (SyncForeground)
                {
                    _isForeground = value;
                }
            }
        }
    }
}
