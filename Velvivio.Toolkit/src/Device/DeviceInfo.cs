/*
 * Implements IDeviceInfo from Xamarin.Essentials device data. Model and version are passed
 * through, while the idiom is turned into localized text.
 */
using Xamarin.Essentials;
using AppResources = Velvivio.Resource.AppResources;

namespace Velvivio.Toolkit.Device
{
    public class DeviceInfo : IDeviceInfo
    {
        public string Model => Xamarin.Essentials.DeviceInfo.Model;
        public string Version => Xamarin.Essentials.DeviceInfo.VersionString;
        public string Idiom { 
            get
            {
                // Phone and Tablet get their own resource text. Desktop, TV, watch and unknown
                // idioms all fall through to the Unknown resource.
                if (Xamarin.Essentials.DeviceInfo.Idiom == DeviceIdiom.Phone) return AppResources.Phone;

                return Xamarin.Essentials.DeviceInfo.Idiom == DeviceIdiom.Tablet ? AppResources.Tablet : AppResources.Unknown;
            } 
        }
    }
}
