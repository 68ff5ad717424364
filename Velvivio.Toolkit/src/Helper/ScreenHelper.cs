using Xamarin.Essentials;

namespace Velvivio.Toolkit.Helper
{
    /// <summary>
    /// Locks the screen on during long work such as a synchronisation, so the device does not go
    /// to sleep half way. Each Enable must be followed by a Disable.
    /// </summary>
    public static class ScreenHelper
    {
        public static void EnableScreenLock() => SetKeepScreenOn(true);

        public static void DisableScreenLock() => SetKeepScreenOn(false);

        /// <summary>
        /// The platform accepts this setting on the main thread only.
        /// </summary>
        private static void SetKeepScreenOn(bool keepScreenOn)
        {
            Xamarin.Forms.Device.BeginInvokeOnMainThread(() => DeviceDisplay.KeepScreenOn = keepScreenOn);
        }
    }
}
