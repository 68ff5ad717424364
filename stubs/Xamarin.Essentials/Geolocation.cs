// Stand-in for Xamarin.Essentials Geolocation: the position is the one the host is given (Geolocation.HostLocation or VELVIVIO_LOCATION="lat,lon").
using System;
using System.Globalization;
using System.Threading.Tasks;

namespace Xamarin.Essentials
{
    public enum GeolocationAccuracy
    {
        Default = 0,
        Lowest = 1,
        Low = 2,
        Medium = 3,
        High = 4,
        Best = 5
    }

    public class GeolocationRequest
    {
        public GeolocationRequest(GeolocationAccuracy accuracy, TimeSpan timeout)
        {
            DesiredAccuracy = accuracy;
            Timeout = timeout;
        }

        public GeolocationAccuracy DesiredAccuracy { get; set; }

        public TimeSpan Timeout { get; set; }
    }

    public class Location
    {
        public Location()
        {
        }

        public Location(double latitude, double longitude)
        {
            Latitude = latitude;
            Longitude = longitude;
        }

        public double Latitude { get; set; }

        public double Longitude { get; set; }

        public override string ToString() => string.Format(CultureInfo.InvariantCulture, "{0}, {1}", Latitude, Longitude);
    }

    public static class Geolocation
    {
        /// <summary>Host hook: the device position; when null, VELVIVIO_LOCATION ("lat,lon") is read.</summary>
        public static Location HostLocation { get; set; }

        /// <summary>Throws FeatureNotSupportedException when the host was given no position.</summary>
        public static Task<Location> GetLocationAsync(GeolocationRequest request)
        {
            // The request's accuracy and timeout are ignored here, unlike Xamarin.Essentials,
            // which uses them when asking the device for a fix.
            var location = HostLocation ?? Parse(Environment.GetEnvironmentVariable("VELVIVIO_LOCATION"));
            if (location == null)
            {
                throw new FeatureNotSupportedException("No position is given to the host (set VELVIVIO_LOCATION=lat,lon).");
            }
            return Task.FromResult(new Location(location.Latitude, location.Longitude));
        }

        static Location Parse(string text)
        {
            var parts = text?.Split(',');
            if (parts?.Length == 2
                && double.TryParse(parts[0].Trim(), NumberStyles.Float, CultureInfo.InvariantCulture, out var latitude)
                && double.TryParse(parts[1].Trim(), NumberStyles.Float, CultureInfo.InvariantCulture, out var longitude))
            {
                return new Location(latitude, longitude);
            }
            return null;
        }
    }
}
