// Stand-in for Xamarin.Essentials DeviceDisplay: there is no screen to keep awake here, the flag is only kept.
namespace Xamarin.Essentials
{
    public static class DeviceDisplay
    {
        public static bool KeepScreenOn { get; set; }
    }
}
