/*
 * Turns an intervention and its resolved location into a Mapsui pin and reacts to taps on that
 * pin's callout. The pin is labelled from the contact when there is one, otherwise from the
 * customer. It is coloured from the intervention type and tagged with the intervention itself. A
 * tap on the callout runs the supplied action only while the tagged intervention is still to be
 * scheduled.
 */
namespace Velvivio.Model.Geocoding
{
    using System;

    using Velvivio.Model.Global;
    using Velvivio.Model.Intervention;
    using Velvivio.Model.Intervention.Status;

    using Mapsui.UI.Forms;

    using Xamarin.Forms;

    public class PinIntervention : IPinExtended
    {
        #region FIELDS

        private readonly IIntervention _intervention;
        private readonly ILocationExtended _locationExtended;
        private readonly Action _actionWhenClicked;

        #endregion

        #region CONSTRUCTORS

        public PinIntervention(IIntervention intervention, ILocationExtended locationExtended, Action actionWhenClicked)
        {
            _intervention = intervention;
            _locationExtended = locationExtended;
            _actionWhenClicked = actionWhenClicked;
        }

        #endregion

        #region METHODS

        public bool IsApproximate => _locationExtended.IsApproximate;

        public Position Position
        {
            get
            {
                // An empty location yields the default Position, latitude 0 and longitude 0, and
                // ToLocation then returns that same point.
                if (_locationExtended.IsEmpty is false)
                {
                    return new Position(_locationExtended.Location.Latitude, _locationExtended.Location.Longitude);
                }

                return default;
            }
        }

        public ILocation ToLocation()
        {
            return new Location(Position.Longitude, Position.Latitude);
        }

        public Pin ToPin(MapView mapView)
        {
            var pin = new Pin(mapView);

            if (_intervention.Contact != null)
            {
                pin.Label = _intervention.Contact.ReadableName;

                // Approximate locations prefix the short address with "[Approx.] ". A pin built
                // from the customer gets a label but no address line.
                if (_locationExtended.IsApproximate)
                {
                    pin.Address = "[Approx.] " + _intervention.Contact.Address.ToShortReadableAddress();
                }
                else
                {
                    pin.Address = _intervention.Contact.Address.ToShortReadableAddress();
                }
            }
            else
            {
                pin.Label = _intervention.Customer.ReadableName;
            }

            pin.Tag = _intervention;
            pin.Type = PinType.Pin;
            pin.Position = Position;
            pin.Color = Color.FromHex(_intervention.Type.Color);
            pin.Scale = 0.7f;

            pin.Callout.Type = Mapsui.Styles.CalloutType.Detail;
            pin.Callout.Anchor = new Point(0, pin.Height * pin.Scale);
            pin.Callout.RectRadius = 10f;
            pin.Callout.ArrowAlignment = Mapsui.Styles.ArrowAlignment.Bottom;
            pin.Callout.ArrowHeight = 6f;
            pin.Callout.TitleFontSize = 12f;
            pin.Callout.SubtitleFontSize = 10f;
            // Each ToPin call subscribes this object's handler on the new pin's callout, so every
            // pin keeps its PinIntervention reachable while it exists.
            pin.Callout.CalloutClicked += CalloutClicked;

            return pin;
        }

        private void CalloutClicked(object sender, CalloutClickedEventArgs e)
        {
            // The intervention is read back from the pin's Tag, not from the field, and its Status
            // is checked at tap time. A null action is skipped.
            if (sender is Callout callout && 
                callout.Pin.Tag is IIntervention intervention && 
                intervention.Status == InterventionStatusEnum.ToSchedule)
            {
                _actionWhenClicked?.Invoke();
            }
        }
        #endregion
    }
}
