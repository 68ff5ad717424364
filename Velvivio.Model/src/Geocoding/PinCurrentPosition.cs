/*
 * Represents the device's own position as a map pin, built from either a location or a Mapsui
 * position, and never approximate. ToPin creates a scaled Mapsui pin whose detail callout shows
 * the localized you-are-here text. The callout styling matches the intervention pins, but there is
 * no subtitle size and no tap handler.
 */
namespace Velvivio.Model.Geocoding
{
    using Velvivio.Model.Global;
    using Velvivio.Resource;

    using Mapsui.Styles;
    using Mapsui.UI.Forms;

    using Xamarin.Forms;

    public class PinCurrentPosition : IPinExtended
    {
        #region CONSTRUCTORS

        public PinCurrentPosition(ILocation location)
        {
            Position = new Position(location.Latitude, location.Longitude);
        }

        public PinCurrentPosition(Position position)
        {
            Position = new Position(position.Latitude, position.Longitude);
        }

        #endregion

        #region METHODS

        public bool IsApproximate => false;

        public Position Position { get; }

        public ILocation ToLocation()
        {
            // Location takes longitude first while Position takes latitude first, hence the
            // swapped argument order.
            return new Location(Position.Longitude, Position.Latitude);
        }

        public Pin ToPin(MapView mapView)
        {
            var pin = new Pin(mapView)
            {
                Label = AppResources.YouAreHere,
                Type = PinType.Pin,
                Position = Position,
                Scale = 0.7f,
            };

            pin.Callout.Type = CalloutType.Detail;
            // Offsets the callout anchor by the pin's scaled height; for a height of 40 at scale
            // 0.7 that is 28.
            pin.Callout.Anchor = new Point(0, pin.Height * pin.Scale);
            pin.Callout.RectRadius = 10f;
            pin.Callout.ArrowAlignment = ArrowAlignment.Bottom;
            pin.Callout.ArrowHeight = 6f;
            pin.Callout.TitleFontSize = 12f;

            return pin;
        }
        #endregion
    }
}
