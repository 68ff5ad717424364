using Xamarin.Forms;

namespace Velvivio.Toolkit.Helper
{
    public static class DeviceHelper
    {
        /// <summary>
        /// The first value on iOS, the second on Android and any other platform.
        /// </summary>
        public static T OnPlatform<T>(T iOS, T android) => Xamarin.Forms.Device.RuntimePlatform == Xamarin.Forms.Device.iOS ? iOS : android;
    }
}
