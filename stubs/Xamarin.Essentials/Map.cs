// Stand-in for Xamarin.Essentials Map and Placemark: opening the maps app is reported by the host as one line on the console.
using System;
using System.Linq;
using System.Threading.Tasks;

namespace Xamarin.Essentials
{
    public enum NavigationMode
    {
        None = 0,
        Default = 1,
        Bicycling = 2,
        Driving = 3,
        Transit = 4,
        Walking = 5
    }

    public class MapLaunchOptions
    {
        public string Name { get; set; }

        public NavigationMode NavigationMode { get; set; } = NavigationMode.None;
    }

    /// <summary>
    /// Keeps only four of the address fields of the Xamarin.Essentials Placemark; others, such as
    /// AdminArea and FeatureName, are absent.
    /// </summary>
    public class Placemark
    {
        public string CountryCode { get; set; }

        public string PostalCode { get; set; }

        public string Locality { get; set; }

        public string Thoroughfare { get; set; }
    }

    public static class PlacemarkExtensions
    {
        public static Task OpenMapsAsync(this Placemark placemark, MapLaunchOptions options) => Map.OpenAsync(placemark, options);
    }

    public static class Map
    {
        public static Task OpenAsync(Location location, MapLaunchOptions options)
        {
            if (location == null)
            {
                throw new ArgumentNullException(nameof(location));
            }
            Report(options, location.ToString());
            return Task.CompletedTask;
        }

        public static Task OpenAsync(Placemark placemark, MapLaunchOptions options)
        {
            if (placemark == null)
            {
                throw new ArgumentNullException(nameof(placemark));
            }
            var address = string.Join(", ", new[] { placemark.Thoroughfare, $"{placemark.PostalCode} {placemark.Locality}".Trim(), placemark.CountryCode }
                .Where(part => !string.IsNullOrWhiteSpace(part)));
            Report(options, address);
            return Task.CompletedTask;
        }

        static void Report(MapLaunchOptions options, string place)
        {
            var name = string.IsNullOrWhiteSpace(options?.Name) ? string.Empty : options.Name + ": ";
            Console.WriteLine($"[map] {name}{place} (navigation {options?.NavigationMode ?? NavigationMode.None})");
        }
    }
}
