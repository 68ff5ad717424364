/*
 * Wraps a location with flags telling whether it is approximate or empty, so a missing location
 * can still be passed around as an object.
 */
namespace Velvivio.Model.Geocoding
{
    using Velvivio.Model.Global;

    public class LocationExtended : ILocationExtended
    {
        /// <summary>
        /// The empty marker is a Location at 0,0 flagged both approximate and empty.
        /// PinIntervention uses the empty flag to return a default position.
        /// </summary>
        public LocationExtended()
            : this(new Location(), true, true)
        {
        }

        public LocationExtended(ILocation location, bool isApproximate)
            : this(location, isApproximate, false)
        {
        }

        private LocationExtended(ILocation location, bool isApproximate, bool isEmpty)
        {
            Location = location;
            IsApproximate = isApproximate;
            IsEmpty = isEmpty;
        }

        public bool IsApproximate { get; }

        public bool IsEmpty { get; }

        public ILocation Location { get; }
    }
}
