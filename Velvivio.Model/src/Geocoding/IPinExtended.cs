/*
 * A map Position with an approximate flag. It converts to an ILocation, or to a Mapsui Pin for a
 * given MapView.
 */
using Velvivio.Model.Global;

using Mapsui.UI.Forms;

namespace Velvivio.Model.Geocoding
{
    public interface IPinExtended
    {
        ILocation ToLocation();

        Pin ToPin(MapView mapView);

        Position Position { get; }

        bool IsApproximate { get; }
    }
}
