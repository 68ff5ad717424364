/*
 * Stores a longitude/latitude pair, compares locations by value, and converts to the raw form and
 * its JSON.
 */
namespace Velvivio.Model.Global
{
    using System;

    using Velvivio.Model.Raw;
    using Newtonsoft.Json;

    public class Location : ILocation
    {
        #region CONSTRUCTORS

        public Location(LocationRaw location)
            : this(location.Longitude, location.Latitude)
        {
        }

        /// <summary>
        /// Longitude comes first here, the reverse of the latitude-first Position used by the map
        /// pins.
        /// </summary>
        public Location(double longitude, double latitude)
        {
            Longitude = longitude;
            Latitude = latitude;
        }

        /// <summary>
        /// Leaves both coordinates at 0.
        /// </summary>
        public Location()
        {
        }

        #endregion

        public double Longitude { get; }

        public double Latitude { get; }

        /// <summary>
        /// Any ILocation, not only a Location, can compare equal through ToEquals; null or a
        /// non-location object gives false.
        /// </summary>
        public override bool Equals(object obj)
        {
            return obj is ILocation location && this.ToEquals(location);
        }

        public override int GetHashCode()
        {
            // Hashes the exact coordinate values rather than a tolerance band.
            return HashCode.Combine(Longitude, Latitude);
        }

        /// <summary>
        /// Null raw input gives null instead of throwing.
        /// </summary>
        public static ILocation FromRaw(LocationRaw location)
        {
            if (location != null)
            {
                return new Location(location);
            }

            return null;
        }

        public LocationRaw ToRaw()
        {
            return new LocationRaw
            {
                Longitude = Longitude,
                Latitude = Latitude,
            };
        }

        public string ToJson()
        {
            return JsonConvert.SerializeObject(ToRaw());
        }
    }
}
