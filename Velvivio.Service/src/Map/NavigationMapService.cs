/*
 * Opens the platform maps app through Xamarin.Essentials, either at a postal address or at
 * coordinates with a display name.
 */
using System.Threading.Tasks;
using Velvivio.Model.Global;
using Xamarin.Essentials;

namespace Velvivio.Service.Map
{
    public class NavigationMapService : INavigationMapService
    {
        public async Task Launch(IAddress address)
        {
            var placemark = new Placemark
            {
                Locality = address.City,
                PostalCode = address.PostalCode,
                Thoroughfare = address.Street,
                CountryCode = address.CountryCode
            };

            // NavigationMode.None shows the place without starting turn-by-turn directions.
            var options = new MapLaunchOptions
            {
                NavigationMode = NavigationMode.None
            };

            await placemark.OpenMapsAsync(options);
        }

        public async Task Launch(ILocation location, string name)
        {
            // Only latitude and longitude are copied here; the name is passed through the options
            // instead.
            var loc = new Xamarin.Essentials.Location(location.Latitude, location.Longitude);

            var options = new MapLaunchOptions
            {
                Name = name,
                NavigationMode = NavigationMode.None
            };

            await Xamarin.Essentials.Map.OpenAsync(loc, options);
        }
    }
}
